using UnityEngine;

/// <summary>
/// A place in the palette and the piece waiting in it.
/// </summary>
public class Slot : MonoBehaviour
{
    public Shape shape;
}

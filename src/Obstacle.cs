using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Something standing on a cell of the board: no piece may lay a tile there.
/// </summary>
public class Obstacle : MonoBehaviour
{
    public static List<Obstacle> obstacles = new List<Obstacle>();

    void OnEnable()
    {
        if (!obstacles.Contains(this))
        {
            obstacles.Add(this);
        }
    }

    void OnDisable()
    {
        obstacles.Remove(this);
    }

    public bool IsOnCell(Vector3 pos)
    {
        return Mathf.Round(transform.position.x) == Mathf.Round(pos.x) && Mathf.Round(transform.position.z) == Mathf.Round(pos.z);
    }
}

using UnityEngine;

/// <summary>
/// One entry of LM.moves: a roll (pivot and rotation amount for the way back) or, with direction
/// None, the placement of a piece.
/// </summary>
public class ShapeMove
{
    public Shape shape;
    public ShapeMoveDirection direction;
    public FaceType face;
    public Vector3 pivot;
    public Vector3 amount;
}

/// <summary>
/// A roll on the board: Forward is world +z, Right is world +x. None marks a placement.
/// </summary>
public enum ShapeMoveDirection
{
    None,
    Forward,
    Back,
    Left,
    Right
}

/// <summary>
/// A side of a piece, named in the piece's own frame (Forward is its local +z).
/// </summary>
public enum FaceType
{
    None,
    Top,
    Bottom,
    Left,
    Right,
    Forward,
    Back
}

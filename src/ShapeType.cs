/// <summary>
/// Two kinds, Cube and Cuboid, valued 0 and 1 by default.
/// </summary>
public enum ShapeType
{
    Cube,
    Cuboid
}

public enum DirectionStateType
{
    Valid,
    /// <summary>The side that would land is already laid.</summary>
    NotAttached,
    /// <summary>A laid tile or an obstacle is on a landing cell.</summary>
    Blocked,
    /// <summary>A landing cell has no ground.</summary>
    NoGround
}

/// <summary>
/// Three ordered levels, Easy, Medium and Hard, valued 0, 1 and 2.
/// </summary>
public enum ShapeDifficulty
{
    Easy,
    Medium,
    Hard
}

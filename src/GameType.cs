/// <summary>
/// Which mode is played: the numbered campaign holes or the daily challenge.
/// </summary>
public enum GameType
{
    Campaign,
    Daily
}

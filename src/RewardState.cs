/// <summary>How a daily reward day is drawn: already won, the current day, or still ahead.</summary>
public enum RewardState
{
    Past,
    Today,
    Future
}

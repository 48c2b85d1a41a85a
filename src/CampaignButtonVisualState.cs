/// <summary>What the settings panel's campaign/daily button shows; None hides it.</summary>
public enum CampaignButtonVisualState
{
    None,
    Campaign,
    Daily
}

/// <summary>
/// What Purchaser answers a purchase with.
/// </summary>
public enum IAPResults
{
    Success,
    Failed
}

/// <summary>
/// What a seeded draw is for, in the order a hole is built.
/// </summary>
public enum RandomReason
{
    Shape,
    Slot,
    Sequence,
    Unfold,
    Bonus
}

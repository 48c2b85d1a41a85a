/// <summary>
/// Seeded draws for building a hole: the same seed gives the same draws in the same order.
/// </summary>
public class SeedRandom
{
    public int seed;
    System.Random random;

    public SeedRandom(int seed)
    {
        this.seed = seed;
        random = new System.Random(seed);
    }

    /// <summary>
    /// min inclusive, max exclusive; max at or below min gives min.
    /// </summary>
    public int GetRandom(int min, int max, RandomReason reason)
    {
        return max <= min ? min : random.Next(min, max);
    }
}

/// <summary>
/// Pairs a short id with a short weight.
/// </summary>
public struct PANDORA_WEIGHTED_ITEM
{
    public short id;
    public short weight;
}

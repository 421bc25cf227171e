/// <summary>
/// Pairs an outcome id, fixed at construction, with a settable count and float total.
/// </summary>
internal class OutcomeTracker<T>
{
    public OutcomeTracker(T outcomeType)
    {
        this.Id = outcomeType;
    }

    public int Count
    {
        get;
        set;
    }

    public T Id { get; private set; }

    public float Total
    {
        get;
        set;
    }
}

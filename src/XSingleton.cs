/// <summary>
/// Gives each T one instance, created by the nested class's type initializer on the first read of
/// Inst.
/// </summary>
public abstract class XSingleton<T> where T : class, new()
{
    private class SingleNested
    {
        static SingleNested()
        {

        }

        internal static readonly T _instance = new T();
    }

    public static T Inst
    {
        get { return SingleNested._instance; }
    }

    protected XSingleton()
    {
    }
}

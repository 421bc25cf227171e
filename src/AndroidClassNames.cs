/// <summary>
/// Holds one Android class name as a compile-time string constant.
/// </summary>
public static class AndroidClassNames
{
    public const string LORLERIO_CLASS_NAME = "cn.lorlerio.util";
}

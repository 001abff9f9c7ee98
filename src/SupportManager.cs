/// <summary>
/// Opens the help desk that Init chose.
/// </summary>
public static class SupportManager
{
    static SHSupport mSupport;

    public static void Init<T>() where T : SHSupport, new()
    {
        if (mSupport == null || mSupport.GetType() != typeof(T))
            mSupport = new T();
    }

    public static void ShowHelp()
    {
        if (mSupport == null)
            mSupport = new SHSupport();
        mSupport.ShowHelp();
    }
}

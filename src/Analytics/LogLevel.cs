/*
 * Logging verbosity from None (0) through CriticalOnly and Debug up to All (3).
 */
namespace Analytics
{
    public enum LogLevel
    {
        None,
        CriticalOnly,
        Debug,
        All
    }
}

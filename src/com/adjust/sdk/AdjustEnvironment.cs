/*
 * Adjust environment choice; the default value 0 is Sandbox, not Production.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}

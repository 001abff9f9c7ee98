/*
 * Analytics backends that can be selected, numbered from 0 in declaration order.
 */
namespace SelneRa
{
    public enum AnalyticsProvider
    {
        Flurry,
        MAT,
        DeltaDNA,
        GameAnalytics,
        Adjust,
        Umeng,
        Amplitude,
        GameOfWhales
    }
}

/*
 * Ad networks that can be selected, numbered from 0 in declaration order.
 */
namespace SelneRa
{
    public enum AdsProvider
    {
        Appodeal,
        Tapjoy,
        AdMob,
        Fyber,
        Vungle,
        Domob,
        Spotible,
        Supersonic,
        Tapdaq
    }
}

/*
 * Looks up a special offer by its id string and returns it.
 */
namespace SelneRa
{
    public interface IMonetizingAnalytics
    {
        BRADADEX.WebService.CGSpecialOffer GetSpecialOffer(string id);
    }
}

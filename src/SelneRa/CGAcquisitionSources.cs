/*
 * Sources a user can be acquired from, with Organic as 0 and Others last.
 */
namespace SelneRa
{
    public enum CGAcquisitionSources
    {
        Organic,
        Applovin,
        Facebook,
        Others
    }
}

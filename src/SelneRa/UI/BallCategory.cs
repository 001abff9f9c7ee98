/*
 * Ball groupings in the UI: none, standard, premium or owned.
 */
namespace SelneRa.UI
{
    public enum BallCategory
    {
        NONE,
        STANDARD,
        PREMIUM,
        OWNED
    }
}

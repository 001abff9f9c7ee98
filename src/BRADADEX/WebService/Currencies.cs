/*
 * Lists three currency kinds: soft, hard and VIP points.
 */
namespace BRADADEX.WebService {
    public enum Currencies {
        softCurrency,
        hardCurrency,
        vipPoints
    }
}

/*
 * Four rarity tiers, valued in declared order from Common = 0 to Legendary = 3.
 */
namespace BRADADEX.WebService {
    public enum Rarity {
        Common,
        Rare,
        Epic,
        Legendary
    }
}

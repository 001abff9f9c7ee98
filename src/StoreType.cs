/// <summary>
/// Store sections, from SPECIALOFFER (0) to NONE (6) as the last value.
/// </summary>
public enum StoreType
{
    SPECIALOFFER,
    GACHA,
    HARDCURRENCY,
    SOFTCURRENCY,
    ENERGY,
    ROTATINGDEALS,
    NONE
}

/// <summary>
/// Progression stages: FTUE is -1, Street 0 through SnowCliff 7, then Career 100 and None 200.
/// </summary>
public enum Stage
{
    FTUE = -1,
    Street,
    CityPlayground,
    National,
    National_II,
    International,
    International_II,
    OverSea,
    SnowCliff,
    Career = 100,
    None = 200
}

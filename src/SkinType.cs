/// <summary>
/// Skin options, from LightSkin (0) to PinkAlienSkin (8).
/// </summary>
public enum SkinType
{
    LightSkin,
    MediumSkin,
    DarkSkin,
    DarkerSkin,
    BlueAlienSkin,
    ZombieSkin,
    GreenAlienSkin,
    RedAlienSkin,
    PinkAlienSkin
}

/// <summary>
/// Undefined is -1, so FireBall is 0 and Teleport 14; default(PowerupType) is therefore FireBall,
/// not Undefined.
/// </summary>
public enum PowerupType
{
    Undefined = -1,
    FireBall,
    MagnetBall,
    GoldenBall,
    FreezeBall,
    MultiBall,
    Retake,
    BonusShot,
    ComboBooster,
    Slacken,
    EagleEye,
    MultiBallCurveCone,
    Mirror,
    AeroDynamic,
    Banana,
    Teleport
}

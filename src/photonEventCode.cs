/// <summary>
/// Event codes for creating, removing or updating power-up objects, starting at 3 so the ten
/// members take 3 through 12.
/// </summary>
public enum photonEventCode
{
    MultiBallCurveConeInstantiateOrDestroy = 3,
    MultiBallCurveConeUpdate,
    AeroDynamicInstantiateOrDestroy,
    EagleEyeInstantateOrDestroy,
    GhostBallInstantiateOrDestroy,
    FreezeBallInstantiateOrDestroy,
    MirrorInstantiateOrDestroy,
    SlackenInstantiateOrDestroy,
    BananaInstantiateOrDestroy,
    TeleportInstantiateOrDestroy
}

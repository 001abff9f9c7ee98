/// <summary>
/// Camera phases of a shot, declared in order: Approach, BulletTime, then Shot.
/// </summary>
public enum ShotCameraPhase
{
    Approach,
    BulletTime,
    Shot
}

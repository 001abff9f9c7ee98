using UnityEngine;

/// <summary>
/// The fire ball power-up: the ball burns through defenders (they let it pass while it is on)
/// and sets burning objects it hits alight. OnInitialize tells the scene it has started.
/// </summary>
public class FireBall : PowerupEffect
{
    public static event System.Action OnInitialize;

    public override void Initialize(Transform ball, Transform foot, Vector3 goalPoint)
    {
        base.Initialize(ball, foot, goalPoint);
        if (powerupAudio != null)
        {
            powerupAudio.AddPower("Fireball");
        }

        if (OnInitialize != null)
            OnInitialize();
    }
}

using UnityEngine;

/// <summary>
/// Power-up sounds play on their own layer, which each round starts clear of; the per-power hooks
/// (AddPower, PlayGoalSFX) play nothing.
/// </summary>
public class PowerupAudioController : MonoBehaviour
{
    public const string PowerupLayer = "Powerup";

    public void Init()
    {
        StopAllPowerupSFX();
    }

    public void DeInit()
    {
        StopAllPowerupSFX();

        Init();
    }

    public void AddPower(string PowerType)
    {
        switch (PowerType)
        {
            case ("Fireball"):
                break;
            case ("Iceball"):
                break;
            case ("Magnetball"):
                break;
            case ("Multiball"):
                break;
            case ("Goldenball"):
                break;
        }
    }

    public void PlayKickSFX()
    {
        StopAllPowerupSFX();
    }

    public void PlayGoalSFX()
    {

    }

    void StopAllPowerupSFX()
    {
        SelneRa.AudioController.StopCategory(PowerupLayer);
    }
}

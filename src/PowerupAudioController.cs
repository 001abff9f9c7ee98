using UnityEngine;

/// <summary>
/// Every power up hook is currently empty, so calls here produce no sound.
/// </summary>
public class PowerupAudioController : MonoBehaviour
{
    public void Init()
    {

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

    }
}

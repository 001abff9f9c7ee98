/*
 * Plays character footstep and jump sounds. Init caches the equipped shoe ID from the Mannequin
 * singleton, PlayFootstep uses that ID to choose a footstep set, and DeInit clears it.
 */
using SelneRa;
using UnityEngine;

public class AudioToolkitAnimationEvents : MonoBehaviour
{
    public AudioItem[] _ClownFootsteps;
    public AudioItem[] _CowBoyFootsteps;
    public AudioItem[] _PlayerFootsteps;

    private string PlayerShoes;

    public void Init()
    {
        if (Singleton<Mannequin>.Instance.shoes != null)
            PlayerShoes = Singleton<Mannequin>.Instance.shoes.ID;
    }
    public void PlaySound(string soundId)
    {
    }

    public void PlayFootstep()
    {
        // With no cached ID (Init not run, no shoes, or after DeInit), no footstep plays, not even
        // the default set. Unknown IDs use _PlayerFootsteps.
        if (PlayerShoes != null)
        {
            switch (PlayerShoes)
            {
                case "Clown_01_Shoes":
                    AudioController.PlaySFX(_ClownFootsteps, "SFX");
                    break;
                case "CowBoy_Shoes":
                    AudioController.PlaySFX(_CowBoyFootsteps, "SFX");
                    break;
                default:
                    AudioController.PlaySFX(_PlayerFootsteps, "SFX");
                    break;
            }
        }
    }

    public void PlayJump()
    {
        AudioController.PlaySFX("FootstepJump", false, "SFX", 1f, 1f, 0f);
    }

    public void DeInit()
    {
        PlayerShoes = null;
    }
}

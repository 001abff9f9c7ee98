using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// background music component plays intro then loop
    /// </summary>
    public class CGBackgroundMusicComponent : MonoBehaviour
    {
        public AudioClip _Intro;
        public AudioClip _Loop;
        public float _Volume = 0.7f;

        void OnEnable()
        {
            AudioController.OnAudioClipSoundEvent += HandleSoundEvent;
            PlayIntro();
        }

        void PlayIntro()
        {
            // Skip if the intro or loop is already playing, so re-enabling does not restart the
            // menu music.
            if (!AudioController.IsPlayingMusic(_Intro) && !AudioController.IsPlayingMusic(_Loop))
            {
                AudioController.PlayMusic(_Intro, "MainMenu", false, _Volume);
            }
        }

        void HandleSoundEvent(AudioClip clip, SoundEvent inEvent)
        {
            if (inEvent == SoundEvent.End && clip != null)
            {
                // Clips are matched by name, not by reference.
                if (clip.name == _Intro.name && !AudioController.IsPlayingMusic(_Loop))
                {
                    AudioController.PlayMusic(_Loop, "MainMenu", true, _Volume);
                    // Unsubscribes once the intro has ended, so other clips ending before it are
                    // ignored. The loop was started looping, so it needs no further handling.
                    AudioController.OnAudioClipSoundEvent -= HandleSoundEvent;
                }
            }
        }

        void OnDisable()
        {
            AudioController.OnAudioClipSoundEvent -= HandleSoundEvent;
        }

    }
}

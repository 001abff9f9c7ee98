/*
 * Mutes or restores the attached AudioSource from the shared sound-mute flag and ignores the music
 * flag. Unmuting restores the volume read in Awake. The handler stays subscribed from Awake to
 * OnDestroy.
 */
using UnityEngine;

public class AudioSourceVolume : MonoBehaviour 
{
    float mInitialVolume = 1.0f;
    void Awake () 
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            mInitialVolume = source.volume;
        }

        SelneRa.AudioController.OnVolumeChanged += OnVolumeChanged;

    }

    void OnEnable()
    {
        // Applies the current mute state each time the component is enabled.
        OnVolumeChanged(SelneRa.AudioController.MusicMuted, SelneRa.AudioController.SoundMuted);
    }
	
    void OnVolumeChanged(bool isMusicMuted, bool isSoundMuted)
    {
        var audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.volume = !isSoundMuted ? mInitialVolume : 0;
        }
    }

    void OnDestroy()
    {
        SelneRa.AudioController.OnVolumeChanged -= OnVolumeChanged;
    }
}

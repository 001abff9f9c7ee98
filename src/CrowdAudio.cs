using UnityEngine;
using UnityEngine.Serialization;

public class CrowdAudio : MonoBehaviour
{
    /// <summary>
    /// Crowd background audio loop
    /// </summary>
    [FormerlySerializedAs("_DroneHigh")]
    public AudioClip bgCrowdAudio;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name when the scene or prefab
    /// loads.
    /// </summary>
    [FormerlySerializedAs("_Song")]
    public AudioClip enviormentSound;

    /// <summary>
    /// Crowd music background loop
    /// </summary>
    [FormerlySerializedAs("_SongLoop")]
    public AudioClip audioMusic;

    /// <summary>
    /// Crowd cheer audio clip when the crowd reaction is inside the goal target
    /// </summary>
    public AudioClip crowdCheer;

    /// <summary>
    /// Crowd cheer audio clip when the opponent scored
    /// </summary>
    public AudioClip opponentCrowdCheer;

    /// <summary>
    /// Crowd's random reaction audio clip when the crowd reaction is outside the goal target
    /// </summary>
    public AudioClip[] kickFail;

    /// <summary>
    /// Crowd audio clip when the player is aiming inside the goal target
    /// </summary>
    public AudioClip[] aimToGoalAudio;

    /// <summary>
    /// Crowd audio clip when the opponent is aiming inside the goal target
    /// </summary>
    public AudioClip[] opponentAimToGoalAudio;

    /// <summary>
    /// Value of crowdAudioSource background audio
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float crowdAudioVolume = 1f;

    /// <summary>
    /// Volume for enviormentSound.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float enviormentSoundVolume = 1f;

    /// <summary>
    /// Value of musicAudioSource music background audio
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float audioMusicVolume = 1f;

    /// <summary>
    /// Value of crowdReactInAudioSource
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float crowdCheerVolume = 1f;

    /// <summary>
    /// Value of kickFailAudioSource
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float kickFailVolume = 1f;

    /// <summary>
    /// Volume for the aim-to-goal crowd clips.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float aimToGoalAudioVolume = 1f;
}

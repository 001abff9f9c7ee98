/*
 * Plays crowd voice lines, cheers, build-up crowd sounds and the match's music and ambience, and
 * bends the pitch of its drone and one-off sources for slow motion. Awake fills the working sound
 * lists, and Initialize then takes clips and volumes from the first CrowdAudio object found,
 * shuffles those lists, subscribes to excitement and match-end events and starts the music.
 * AddGoal and AddMiss step through the shuffled lines and fire cheers or kick-fail sounds. Pitch
 * state is shared through currentPitch and reachedCurrentPitch by UpdateCrowdPitch and the
 * AudioPitchScale coroutine. DeInit stops the sources and coroutines and drops the excitement
 * subscription.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using SelneRa.Gameplay;

public class CrowdAudioController : MonoBehaviour
{
    /// <summary>
    /// The inspector arrays are copied into lists in Awake, so shuffling changes only the copies
    /// and these arrays keep their order.
    /// </summary>
    [SerializeField] private string[] succesfulGoalSounds =
    {
        "Beautiful", "Beautiful-2","Braaavo","Fantastic","unbelievable-shot","Great-Tekkers",
        "Impressive", "Nice-Shot","Nice-Shot-2","Unbelievable","Fresh"
    };

    [SerializeField] private string[] missGoalSounds =
    {
        "Missed-It","Missed-It-2","Ouch","So-Close"
    };

    /// <summary>
    /// Shuffled working copies; mAddGoalIndex and mMissGoalIndex walk through them in turn and wrap
    /// to the start.
    /// </summary>
    private List<string> mSuccesfulGoalSoundList = new List<string>();
    private List<string> mMissGoalSoundList = new List<string>();

    /// <summary>
    /// ScaleDroneVolume maps excitement linearly between these two values, e.g. min 0.2, max 1.0
    /// and excitement 0.5 give 0.6.
    /// </summary>
    public float minCrowdVolume;
    public float maxCrowdVolume;
    public float endGameFadeOut;
    /// <summary>
    /// Target pitch that AudioPitchScale reaches when run with "Down".
    /// </summary>
    public float bulletTimeAudioScale;
    public CrowdManager crowdManager;

    private AudioSource aimToGoalAudioSource;

    private AudioSource opponentAimToGoalAudioSource;

    private AudioSource lowDroneObject;

    private AudioSource highDroneObject;

    /// <summary>
    /// Sources whose pitch follows currentPitch and which StopSFX stops. The list is created in
    /// Initialize and replaced by an empty one on match end and in StopSFX, so AddMiss needs
    /// Initialize to have run first.
    /// </summary>
    private List<AudioSource> oneOffSounds;

    private string droneSoundLow;

    private AudioClip droneSoundHigh;

    private float crowdAudioVolume = 1f;

    private AudioClip[] kickFailSound;

    private float kickFailVolume = 1f;

    private AudioClip songTitle;

    private float enviormentSoundVolume = 1f;

    private float musicAudioVolume = 1f;

    private float droneHighVolume = 1f;

    /// <summary>
    /// Seconds passed to ScaleDroneVolume when excitement changes.
    /// </summary>
    private float defaultScaleTime = 1f;

    private AudioClip enviormentClip;

    private AudioClip bgCrowdClip;

    private string mulliganSound;

    /// <summary>
    /// Seconds AudioPitchScale waits before it starts moving the pitch.
    /// </summary>
    public const float pitchScaleWaitTime = 0.5f;
    /// <summary>
    /// Last pitch applied to the sources. StartSFX resets it to 1, and the pitch tween starts from
    /// it.
    /// </summary>
    private float currentPitch;
    /// <summary>
    /// While false, UpdateCrowdPitch does not let the pitch drop below currentPitch; see
    /// UpdateCrowdPitch.
    /// </summary>
    private bool reachedCurrentPitch;
    /// <summary>
    /// Set from the current quest round; when true, AddMiss plays no kick-fail sound.
    /// </summary>
    private bool mIsTraining;

    private int mAddGoalIndex = 0;
    private int mMissGoalIndex = 0;

    private CrowdAudio mCrowdAudio;

    /// <summary>
    /// Awake overwrites this, so with several instances the one that woke last is returned.
    /// </summary>
    private static CrowdAudioController mInstance;
    public static CrowdAudioController pInstance
    {
        get
        {
            return CrowdAudioController.mInstance;
        }
    }

    void Awake()
    {
        CrowdAudioController.mInstance = this;

        // Copies the arrays into the lists. This must happen before Initialize, which shuffles
        // these lists.
        for(int lIterator = 0; lIterator < succesfulGoalSounds.Length; lIterator ++) mSuccesfulGoalSoundList.Add(succesfulGoalSounds[lIterator]);
        for(int lIterator = 0; lIterator < missGoalSounds.Length; lIterator ++) mMissGoalSoundList.Add(missGoalSounds[lIterator]);
    }

    public void Initialize(MatchData matchData)
    {
        // FindObjectsOfTypeAll also returns inactive objects and loaded assets, and only the first
        // result is used.
        CrowdAudio[] lCrowdAudios = Resources.FindObjectsOfTypeAll<CrowdAudio>();
        if (lCrowdAudios != null && lCrowdAudios.Length > 0)
        {
            mCrowdAudio = lCrowdAudios[0];
        }

        // Without a CrowdAudio, Initialize returns before it subscribes to events or starts music,
        // so clip fields keep their earlier values.
        if (mCrowdAudio == null)
        {
            return;
        }

        if (matchData != null && matchData.type == MatchData.Type.QUEST)
        {
            // Looks up the current round's data by StageManager.pCurrentRound, so that round must
            // exist in the quest's round list.
            mIsTraining = (matchData._QuestData)._RoundData[StageManager.pCurrentRound]._TrainingRound;
        }

        oneOffSounds = new List<AudioSource>();

        // Reshuffled on each Initialize, so every match gets a new order of voice lines.
        Utilities.ShuffleList<string>(mSuccesfulGoalSoundList);
        Utilities.ShuffleList<string>(mMissGoalSoundList);

        droneSoundHigh = mCrowdAudio.crowdCheer;
        kickFailSound = mCrowdAudio.kickFail;
        songTitle = mCrowdAudio.audioMusic;
        enviormentClip = mCrowdAudio.enviormentSound;
        bgCrowdClip = mCrowdAudio.bgCrowdAudio;
        droneHighVolume = mCrowdAudio.crowdCheerVolume;
        kickFailVolume = mCrowdAudio.kickFailVolume;
        musicAudioVolume = mCrowdAudio.audioMusicVolume;
        enviormentSoundVolume = mCrowdAudio.enviormentSoundVolume;
        crowdAudioVolume = mCrowdAudio.crowdAudioVolume;

        // Unlike the quest check above, this reads matchData without a null test, so Initialize
        // needs a non-null matchData. Street, CityPlayground and National empty droneSoundLow, and
        // stages with no case set it and mulliganSound to null. FTUE, SnowCliff and OverSea leave
        // both fields unchanged.
        switch (matchData.stage)
        {
            case Stage.FTUE:

                break;
            case Stage.Street:

                droneSoundLow = string.Empty;

                break;
            case Stage.CityPlayground:

                droneSoundLow = string.Empty;

                break;
            case Stage.National:

                droneSoundLow = string.Empty;

                break;
            case Stage.SnowCliff:

                break;
            case Stage.OverSea:

                break;
            default:

                droneSoundLow = null;

                mulliganSound = null;

                break;
        }

        // HandleMatchEnd removes the two match-end handlers, and DeInit removes the excitement
        // handler. Calling Initialize again before those run subscribes the handlers a second
        // time.
        crowdManager.OnExcitementUpdate += HandleExcitementChange;

        KOTournamentManager.OnLocalMatchEnded += HandleMatchEnd;
		SinglePlayerLogic.OnSinglePlayerMatchEnded += HandleMatchEnd;

        // Only start over if not already playing

        if (!SelneRa.AudioController.IsPlayingSound(droneSoundHigh))
        {
            // StartSFX only resets currentPitch to 1 here.
            StartSFX();
        }

        // Starts each music track only when it is not already playing, so a repeated Initialize
        // does not restart the music.
        PlayNewMusicIfNeeded();
    }

    /// <summary>
    /// Outside the two turn-based match types this always returns true. Inside them it asks the
    /// local KOTournamentPlayer whether it holds the turn.
    /// </summary>
    bool IsMyTurn()
    {
        bool lMyTurn = false;
        if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting)
        {
            lMyTurn = PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn;
        }
        else
        {
            lMyTurn = true;
        }

        return lMyTurn;
    }

    /// <summary>
    /// Clearing the flag makes UpdateCrowdPitch hold the pitch at currentPitch until a requested
    /// pitch catches up with it.
    /// </summary>
    public void StartBulletTimeAudio()
    {
        reachedCurrentPitch = false;
    }

    /// <summary>
    /// Brings the crowd back up to normal pitch after slow motion.
    /// </summary>
    public void StopBulletTimeAudio()
    {
        // Both calls use the coroutine's name, because StopCoroutine with a string only halts
        // coroutines started by name. This way only one pitch tween runs at a time.
        StopCoroutine("AudioPitchScale");
        StartCoroutine("AudioPitchScale", "Up");
        // With the flag set, the next UpdateCrowdPitch call takes the new pitch directly and stops
        // this "Up" tween.
        reachedCurrentPitch = true;
    }

	public void AddGoal(bool streakAchieved = false)
    {
      // No voice line plays while the BonusShot powerup is active or in a FREEKICK match.
      if (!PowerupManager.PowerupIsActive(PowerupType.BonusShot) &&
            StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            if(streakAchieved)
            {
                SelneRa.AudioController.PlayVO(mSuccesfulGoalSoundList[mAddGoalIndex], false);
            }
            else
            {
                SelneRa.AudioController.PlayVO(mSuccesfulGoalSoundList[mAddGoalIndex],60);
            }
            // Wraps by the array length, which equals the list length because the list was copied
            // from it. With 11 names, index 10 goes back to 0.
            if(mAddGoalIndex < succesfulGoalSounds.Length - 1)
            {
				mAddGoalIndex++;
            }
            else
            {
                mAddGoalIndex = 0;
            }
        }

        if (!string.IsNullOrEmpty(droneSoundLow) && lowDroneObject != null)
        {

        }

        if (droneSoundHigh != null)
        {
          	// Picks the local or opponent cheer clip for each goal. The null test above reads the
          	// clip chosen last time, which Initialize first sets to crowdCheer.
          	droneSoundHigh = (IsMyTurn()) ? mCrowdAudio.crowdCheer : mCrowdAudio.opponentCrowdCheer;

            // TweenCrowdVolume then fades the cheer to silence over 4 seconds of unscaled time and
            // stops it by clip name.
            highDroneObject = SelneRa.AudioController.PlayMusic(droneSoundHigh, "Enviormental", false, droneHighVolume);
            StartCoroutine(TweenCrowdVolume(highDroneObject, 4f));
        }

        // Ends the build-up audio that StartAimToGoalCrowdAudio started for either side.
        if (aimToGoalAudioSource != null)
        {
            aimToGoalAudioSource.Stop();
        }

        if (opponentAimToGoalAudioSource != null)
        {
            opponentAimToGoalAudioSource.Stop();
        }
    }

    public void StartAimToGoalCrowdAudio()
    {
        if (IsMyTurn())
        {
            // Random.Range with integers excludes the upper bound, so any index can be picked; the
            // clip arrays must not be empty.
            aimToGoalAudioSource = SelneRa.AudioController.PlayMusic(mCrowdAudio.aimToGoalAudio[Random.Range(0,mCrowdAudio.aimToGoalAudio.Length)], "Enviormental", false, mCrowdAudio.aimToGoalAudioVolume);
        }
        else
        {
            opponentAimToGoalAudioSource = SelneRa.AudioController.PlayMusic(mCrowdAudio.opponentAimToGoalAudio[Random.Range(0, mCrowdAudio.opponentAimToGoalAudio.Length)], "Enviormental", false, mCrowdAudio.aimToGoalAudioVolume);
        }

    }

    public void AddMiss()
    {
       if (!PowerupManager.PowerupIsActive(PowerupType.BonusShot) &&
            StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            // The index advances only if PlayVO returned a source, so a line that did not play is
            // tried again on the next miss. At the last index it wraps to 0 either way. For
            // example, with 4 names, index 1 with no playback stays at 1, and index 3 goes to 0.
            bool lHasPlayedAudio = (SelneRa.AudioController.PlayVO(mMissGoalSoundList[mMissGoalIndex],60) != null);
            if(mMissGoalIndex < missGoalSounds.Length - 1 && lHasPlayedAudio)
            {
                mMissGoalIndex++;
            }
            else if(mMissGoalIndex == missGoalSounds.Length - 1)
            {
                mMissGoalIndex = 0;
            }
        }

        if (kickFailSound != null && !mIsTraining)
        {
            // Adding the source to oneOffSounds makes its pitch follow slow motion and lets
            // StopSFX stop it.
            oneOffSounds.Add(SelneRa.AudioController.PlaySFX(kickFailSound[Random.Range(0,kickFailSound.Length)].name , false, "SFX" , kickFailVolume));
        }

        if (aimToGoalAudioSource != null)
        {
            aimToGoalAudioSource.Stop();
        }

        if (opponentAimToGoalAudioSource != null)
        {
            opponentAimToGoalAudioSource.Stop();
        }
    }

    /// <summary>
    /// Drops the one-off references without stopping them and removes both match-end handlers, so
    /// the next Initialize subscribes again.
    /// </summary>
    void HandleMatchEnd()
    {
        oneOffSounds = new List<AudioSource>();
        KOTournamentManager.OnLocalMatchEnded -= HandleMatchEnd;
		SinglePlayerLogic.OnSinglePlayerMatchEnded -= HandleMatchEnd;
    }

    /// <summary>
    /// Retunes the drone volume only when both drone sources exist and are playing and sound is not
    /// muted. It restarts the named tween so two tweens never run at once.
    /// </summary>
    void HandleExcitementChange(float newExcitementLevel)
    {
        if (lowDroneObject != null && highDroneObject != null)
        {
            if (lowDroneObject.isPlaying && highDroneObject.isPlaying && !SelneRa.AudioController.SoundMuted)
            {
                StopCoroutine("ScaleDroneVolume");
                StartCoroutine("ScaleDroneVolume", defaultScaleTime);
            }
        }
    }

    /// <summary>
    /// Every result is clamped to 0.3–1. While reachedCurrentPitch is false, a lower request keeps
    /// currentPitch, and a request at or above it is applied and sets the flag. For example, with
    /// currentPitch 0.8, a request of 0.5 keeps 0.8, and a request of 0.9 gives 0.9. Once the flag
    /// is set, every call applies the new pitch and stops any running AudioPitchScale.
    /// </summary>
    public void UpdateCrowdPitch(float newPitch)
    {
        float pitchValue = 0f;

        if (!reachedCurrentPitch)
        {
            if (newPitch < currentPitch)
            {
                pitchValue = Mathf.Clamp(currentPitch, 0.3f, 1f);
            }
            else
            {
                pitchValue = Mathf.Clamp(newPitch, 0.3f, 1f);
                StopCoroutine("AudioPitchScale");
                reachedCurrentPitch = true;
            }
        }
        else
        {
            pitchValue = Mathf.Clamp(newPitch, 0.3f, 1f);
            StopCoroutine("AudioPitchScale");
        }

        if (lowDroneObject != null)
        {
            lowDroneObject.pitch = pitchValue;
        }

        if (highDroneObject != null)
        {
            highDroneObject.pitch = pitchValue;
        }

        // One-off sources whose clip is missing keep their old pitch.
        if (oneOffSounds != null)
        {
            foreach (AudioSource lOneOff in oneOffSounds)
            {
                if (lOneOff != null)
                {
                    if (lOneOff.clip != null)
                    {
                        lOneOff.pitch = pitchValue;
                    }
                }
            }
        }
        // Stored so the next call and AudioPitchScale start from the pitch that was actually
        // applied.
        currentPitch = pitchValue;
    }

    /// <summary>
    /// Restarts Rewind by name so only one instance runs.
    /// </summary>
    public void DoRewind()
    {
        StopCoroutine("Rewind");
        StartCoroutine("Rewind");
    }

    /// <summary>
    /// StopAllCoroutines also ends any fades and pitch or volume tweens still running. The
    /// match-end handlers are removed only by HandleMatchEnd.
    /// </summary>
    public void DeInit()
    {
        StopSFX();

        StopAllCoroutines();

        if( crowdManager != null )
        {
            crowdManager.OnExcitementUpdate -= HandleExcitementChange;
        }

    }

    /// <summary>
    /// Only resets currentPitch to 1; the muted branch does nothing.
    /// </summary>
    private void StartSFX()
    {
        currentPitch = 1f;

        if (!SelneRa.AudioController.SoundMuted)
        {
        }
    }

    /// <summary>
    /// Stops the tracked sources and then everything in the MatchLogic, SFX and Enviormental
    /// categories. Clearing the references makes later pitch and volume updates skip them.
    /// </summary>
    private void StopSFX()
    {
        if (lowDroneObject != null)
        {
            lowDroneObject.Stop();
        }

        if (highDroneObject != null)
        {
            highDroneObject.Stop();
        }

        if (oneOffSounds != null)
        {
            foreach (AudioSource lOneOff in oneOffSounds)
            {
                if (lOneOff != null)
                {
                    if (lOneOff.clip != null)
                    {
                        lOneOff.Stop();
                    }
                }
            }
        }

        SelneRa.AudioController.StopCategory("MatchLogic");
        SelneRa.AudioController.StopCategory("SFX");
        SelneRa.AudioController.StopCategory("Enviormental");
        lowDroneObject = null;

        highDroneObject = null;

        oneOffSounds = new List<AudioSource>();

    }

    /// <summary>
    /// The background crowd clip is started through PlaySFX by its name on the SFX category,
    /// looping, so bgCrowdClip must not be null.
    /// </summary>
    void PlayNewMusicIfNeeded()
    {
        if( !SelneRa.AudioController.IsPlayingMusic(songTitle))
        {
            SelneRa.AudioController.PlayMusic(songTitle, "MatchLogic", true, musicAudioVolume);
        }

        if( ! SelneRa.AudioController.IsPlayingMusic(enviormentClip))
        {
            SelneRa.AudioController.PlayMusic(enviormentClip, "MatchLogic", true, enviormentSoundVolume);
        }

        if (!SelneRa.AudioController.IsPlayingMusic(bgCrowdClip))
        {
            SelneRa.AudioController.PlaySFX(bgCrowdClip.name, true, "SFX", crowdAudioVolume);
        }
    }

    //Tween audio to smoothly change the volume to the scaled value
    IEnumerator ScaleDroneVolume(float transitionTime)
    {
        string debugText = string.Empty;
        //Find new volume for crowd
        var newHighDroneVolume = (maxCrowdVolume - minCrowdVolume) * crowdManager.Excitement + minCrowdVolume;
        // Both drones get the same target, the excitement mapped between minCrowdVolume and
        // maxCrowdVolume. The reads of both sources' volume below need them to be non-null when
        // the tween starts, which HandleExcitementChange ensures.
        var newLowDroneVolume = (maxCrowdVolume - minCrowdVolume) * crowdManager.Excitement + minCrowdVolume;

        debugText += "CROWD AUDIO CONTROLLER: New Drone Volumes: " + newLowDroneVolume + ", " + newHighDroneVolume;

        //Change per frame tween based on transition time and tween steps
        float deltaLowDroneVolume = (newLowDroneVolume - lowDroneObject.volume) / (transitionTime / Time.fixedDeltaTime);
        // The step count is transitionTime / fixedDeltaTime, e.g. 1 s / 0.02 = 50 steps. Each step
        // waits one rendered frame, so the real duration follows the frame rate.
        float deltaHighDroneVolume = (newHighDroneVolume - highDroneObject.volume) / (transitionTime / Time.fixedDeltaTime);

        for (int count = (int)(transitionTime / Time.fixedDeltaTime); count > 0; count--)
        {
            //Slowly Increment, decrement volume over time
            if (lowDroneObject != null)
            {
                lowDroneObject.volume += deltaLowDroneVolume;
            }

            if (highDroneObject != null)
            {
                highDroneObject.volume += deltaHighDroneVolume;
            }

            yield return 0;
        }

        // Sets the exact target at the end, covering any remainder left by the truncated step
        // count.
        if (lowDroneObject != null)
        {
            lowDroneObject.volume = newLowDroneVolume;
        }

        if (highDroneObject != null)
        {
            highDroneObject.volume = newHighDroneVolume;
        }
    }

    //Scale the all current audio sources
    IEnumerator AudioPitchScale(string direction)
    {
        // "Down" moves the pitch toward bulletTimeAudioScale over 1 s of steps, and "Up" moves it
        // toward 1 over 0.3 s. For example, with fixedDeltaTime 0.02, going down from 1 to 0.4
        // takes 50 steps of -0.012, and going up from 0.4 takes about 15 steps of +0.04. Any other
        // string leaves transitionTime at 0, so no steps run and the current pitch is simply
        // reapplied.
        float deltaPitch = 0f;
        float transitionTime = 0f;

        if (direction == "Down")
        {
            //Determine the duration of the scale by taking the difference between the current playback rate and the target scale playback rate and dividing
            //it by the fixed time between hard updates to get a value for the delta rate per hard update.
            transitionTime = 1f;
            deltaPitch = ((currentPitch - bulletTimeAudioScale) / (transitionTime / Time.fixedDeltaTime)) * -1f;
        }

        if (direction == "Up")
        {
            //Determine the duration of the scale by taking the difference between the current playback rate and the target scale playback rate and dividing
            //it by the fixed time between hard updates to get a value for the delta rate per hard update.
            transitionTime = 0.3f;
            deltaPitch = (1f - currentPitch) / (transitionTime / Time.fixedDeltaTime);
        }

        // WaitForSeconds counts scaled time, so this delay lasts longer while Time.timeScale is
        // below 1.
        yield return new WaitForSeconds(pitchScaleWaitTime);

        for (int count = (int)(transitionTime / Time.fixedDeltaTime); count > 0; count--)
        {
            //Slowly decrement pitch over time
            currentPitch += deltaPitch;
            if (lowDroneObject != null && lowDroneObject.isPlaying)
            {
                lowDroneObject.pitch = currentPitch;
            }

            if (highDroneObject != null && highDroneObject.isPlaying)
            {
                highDroneObject.pitch = currentPitch;
            }

            if (oneOffSounds != null)
            {
                foreach (AudioSource lOneOff in oneOffSounds)
                {
                    if (lOneOff != null)
                    {
                        if (lOneOff.clip != null)
                        {
                            lOneOff.pitch = currentPitch;
                        }
                    }
                }
            }
            yield return 0;
        }

        // Sets the exact target so rounding over the steps leaves no drift.
        if(direction == "Down")
        {
            currentPitch = bulletTimeAudioScale;
        }

        if(direction == "Up")
        {
            currentPitch = 1f;
        }

        // Unity's bool test on the source is also false for a destroyed object.
        if (lowDroneObject)
        {
            lowDroneObject.pitch = currentPitch;
        }

        if (highDroneObject)
        {
            highDroneObject.pitch = currentPitch;
        }

        if (oneOffSounds != null)
        {
            foreach (AudioSource lOneOff in oneOffSounds)
            {
                if (lOneOff != null)
                {
                    if (lOneOff.clip != null)
                    {
                        lOneOff.pitch = currentPitch;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame, and one more when mulliganSound is null or empty; it plays no audio.
    /// </summary>
    IEnumerator Rewind()
    {
        yield return null;

        if (string.IsNullOrEmpty(mulliganSound))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fades linearly from 1 to 0 in unscaled time, so slow motion does not stretch it; with a
    /// duration of 4, volume is 0.75 after 1 s. The source must stay non-null during the loop, and
    /// the clip is then stopped by name.
    /// </summary>
    private IEnumerator TweenCrowdVolume(AudioSource audio, float duration)
    {
        float currentVolume = 1f;
        float elapsedTime = 0f;

        while (elapsedTime <= duration) {
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.unscaledDeltaTime;
            currentVolume = 1f - (elapsedTime / duration);
            audio.volume = currentVolume;
        }

        if (audio != null && audio.clip != null)
        {
            SelneRa.AudioController.StopMusic(audio.clip.name);
        }

        StopCoroutine("TweenCrowdVolume");
    }
}

/*
 * Every Play call adds a new AudioSource component to one shared object and records it in mPlaying
 * with its name, category, kind, requested volume and computed end time. The shared object is
 * created on first use, kept across scene loads, and carries an AudioUpdater. Each frame the
 * updater ends the entries whose time is up, and the Stop methods end matching entries; ending
 * stops and destroys the source and raises the End event. The mute flags are read from PlayerPrefs
 * on first access. Each change is saved, reapplied to every playing source from its requested
 * volume and announced, so unmuting restores the original level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// Plays sounds by name (or clip) on AudioSources of one persistent object, in categories
    /// ("SFX", "VO", "MainMenu", "MatchLogic"...), and keeps the music, sound and voice mutes (saved
    /// in PlayerPrefs). A sound that does not loop ends once its clip's length has passed (a clip
    /// with no audio data ends on the next frame); OnAudioClipSoundEvent tells when a clip starts
    /// and ends.
    /// </summary>
    public static class AudioController
    {
        /// <summary>
        /// The category names the game passes as subLayer.
        /// </summary>
        public static class Layer
        {
            public const string SFX = "SFX";
            public const string VO = "VO";
            public const string Music = "Music";
        }

        enum Kind
        {
            Sound,
            Voice,
            Music
        }

        /// <summary>
        /// _Volume is the volume asked for, before mutes and music gain, so ApplyVolumes can always
        /// recompute the real volume from it.
        /// </summary>
        class Playing
        {
            public string _Name;
            public string _Category;
            public Kind _Kind;
            public AudioSource _Source;
            public float _Volume;
            /// <summary>
            /// The end time is measured on Time.realtimeSinceStartup, so it keeps counting while
            /// Time.timeScale is 0.
            /// </summary>
            public float _EndTime;
        }

        /// <summary>
        /// Ends the sounds whose time is up.
        /// </summary>
        class AudioUpdater : MonoBehaviour
        {
            void Update()
            {
                EndFinishedSounds();
            }
        }

        const string MUSIC_MUTED_KEY = "MusicMuted";
        const string SOUND_MUTED_KEY = "SoundMuted";
        const string VO_MUTED_KEY = "VOMuted";

        static readonly List<Playing> mPlaying = new List<Playing>();
        static GameObject mAudioObject;
        static bool mIsLoaded;
        static bool mMusicMuted;
        static bool mSoundMuted;
        static bool mVOMuted;
        /// <summary>
        /// This starts at 0 dB, which leaves music unchanged. Unlike the mutes, it is not saved to
        /// PlayerPrefs.
        /// </summary>
        static float mMusicVolume = 0f;

        public static event Action<AudioClip, SoundEvent> OnAudioClipSoundEvent;

        /// <summary>
        /// (music muted, sound muted), after either changes.
        /// </summary>
        public static event Action<bool, bool> OnVolumeChanged;

        #region Mutes and volume
        public static bool MusicMuted
        {
            // Each accessor loads the saved flags first, so the first read or write of any mute
            // pulls all three from PlayerPrefs. A setter saves all three and reapplies volumes
            // even when the value is unchanged.
            get { LoadSettings(); return mMusicMuted; }
            set { LoadSettings(); mMusicMuted = value; SaveSettings(); }
        }

        public static bool SoundMuted
        {
            get { LoadSettings(); return mSoundMuted; }
            set { LoadSettings(); mSoundMuted = value; SaveSettings(); }
        }

        public static bool VOMuted
        {
            get { LoadSettings(); return mVOMuted; }
            set { LoadSettings(); mVOMuted = value; SaveSettings(); }
        }

        /// <summary>
        /// Gain of the music in dB, on top of each music's own volume: 0 leaves it as it is, -20
        /// makes it a tenth as loud.
        /// </summary>
        public static float MusicVolume
        {
            get { return mMusicVolume; }
            set
            {
                // The new gain reaches playing music at once; sounds and voices ignore it.
                mMusicVolume = value;
                ApplyVolumes();
            }
        }

        public static void ToggleMusicMute()
        {
            // The toggles go through the properties, so each one saves and raises OnVolumeChanged.
            MusicMuted = !MusicMuted;
        }

        public static void ToggleSoundMute()
        {
            SoundMuted = !SoundMuted;
        }

        public static void ToggleVOMute()
        {
            VOMuted = !VOMuted;
        }

        static void LoadSettings()
        {
            if (mIsLoaded)
                return;
            // The flag is set before reading, so this runs once per session; a key that is missing
            // reads as 0, which means not muted.
            mIsLoaded = true;
            mMusicMuted = PlayerPrefs.GetInt(MUSIC_MUTED_KEY, 0) != 0;
            mSoundMuted = PlayerPrefs.GetInt(SOUND_MUTED_KEY, 0) != 0;
            mVOMuted = PlayerPrefs.GetInt(VO_MUTED_KEY, 0) != 0;
        }

        static void SaveSettings()
        {
            PlayerPrefs.SetInt(MUSIC_MUTED_KEY, mMusicMuted ? 1 : 0);
            PlayerPrefs.SetInt(SOUND_MUTED_KEY, mSoundMuted ? 1 : 0);
            PlayerPrefs.SetInt(VO_MUTED_KEY, mVOMuted ? 1 : 0);
            // The prefs are written out on every mute change.
            PlayerPrefs.Save();

            ApplyVolumes();
            // Listeners get only the music and sound flags; a VO change raises the event but does
            // not pass VOMuted.
            if (OnVolumeChanged != null)
                OnVolumeChanged(mMusicMuted, mSoundMuted);
        }

        static void ApplyVolumes()
        {
            for (int i = 0; i < mPlaying.Count; i++)
            {
                // Sources that are already destroyed compare equal to null and are skipped here;
                // EndFinishedSounds removes their entries.
                if (mPlaying[i]._Source != null)
                    mPlaying[i]._Source.volume = GetVolume(mPlaying[i]._Kind, mPlaying[i]._Volume);
            }
        }

        static float GetVolume(Kind inKind, float inVolume)
        {
            LoadSettings();
            switch (inKind)
            {
                case Kind.Music:
                    // The gain is converted from dB to a factor: -20 gives 10^-1 = 0.1, so a base
                    // of 0.8 plays at 0.08. +6 dB on 0.8 gives about 1.6, which is clamped to 1.
                    // Sound and voice volumes are not clamped here.
                    return mMusicMuted ? 0f : Mathf.Clamp01(inVolume * Mathf.Pow(10f, mMusicVolume / 20f));
                case Kind.Voice:
                    return mVOMuted ? 0f : inVolume;
                default:
                    return mSoundMuted ? 0f : inVolume;
            }
        }
        #endregion

        #region Play
        public static AudioSource PlaySFX(string inName, bool inLoop = false, string subLayer = Layer.SFX,
                                          float inVolume = 1f, float inPitch = 1f, float inDelay = 0f)
        {
            return Play(inName, null, subLayer, Kind.Sound, inLoop, inVolume, inPitch, inDelay);
        }

        public static AudioSource PlaySFX(AudioClip inClip, string subLayer, bool inLoop, float inVolume = 1f)
        {
            return Play(null, inClip, subLayer, Kind.Sound, inLoop, inVolume, 1f, 0f);
        }

        /// <summary>
        /// Plays one of the items, picked by their Probability (percent chances), with its own
        /// volume, pitch and loop; null when none is picked.
        /// </summary>
        public static AudioSource PlaySFX(AudioItem[] inItems, string subLayer = Layer.SFX)
        {
            if (inItems == null || inItems.Length == 0)
                return null;

            // One item is picked uniformly, then a roll from 0 to 99 is compared with its
            // Probability. Probability 30 plays on rolls 0 to 29; 0 never plays, and 100 or more
            // always does. A failed roll returns null without trying another item.
            AudioItem item = inItems[UnityEngine.Random.Range(0, inItems.Length)];
            if (item == null || UnityEngine.Random.Range(0, 100) >= item.Probability)
                return null;
            return Play(item.Name, null, subLayer, Kind.Sound, item.Loop, item.Volume, item.Pitch, item.Delay);
        }

        public static AudioSource PlayVO(string inName, bool inLoop = false, string subLayer = Layer.VO,
                                         float inVolume = 1f, float inPitch = 1f)
        {
            return Play(inName, null, subLayer, Kind.Voice, inLoop, inVolume, inPitch, 0f);
        }

        /// <summary>
        /// Plays the voice with a chance of inProbability percent; null when it is not played.
        /// </summary>
        public static AudioSource PlayVO(string inName, int inProbability, string subLayer = Layer.VO,
                                         bool inLoop = false, float inVolume = 1f, float inPitch = 1f)
        {
            // The roll is 0 to 99, so inProbability 25 plays a quarter of the time; 0 or less
            // never plays.
            if (UnityEngine.Random.Range(0, 100) >= inProbability)
                return null;
            return PlayVO(inName, inLoop, subLayer, inVolume, inPitch);
        }

        /// <summary>
        /// Plays one of the voices, picked at random.
        /// </summary>
        public static AudioSource PlayVO(string[] inNames, bool inLoop = false, string subLayer = Layer.VO,
                                         float inVolume = 1f, float inPitch = 1f)
        {
            if (inNames == null || inNames.Length == 0)
                return null;
            // Each name has an equal chance; a null or empty name that is picked plays nothing,
            // because Play returns null for it.
            return PlayVO(inNames[UnityEngine.Random.Range(0, inNames.Length)], inLoop, subLayer, inVolume, inPitch);
        }

        public static AudioSource PlayVO(string[] inNames, int inProbability, string subLayer = Layer.VO,
                                         bool inLoop = false, float inVolume = 1f, float inPitch = 1f)
        {
            if (UnityEngine.Random.Range(0, 100) >= inProbability)
                return null;
            return PlayVO(inNames, inLoop, subLayer, inVolume, inPitch);
        }

        public static AudioSource PlayMusic(string inName, string subLayer = Layer.Music, bool inLoop = true, float inVolume = 1f)
        {
            return Play(inName, null, subLayer, Kind.Music, inLoop, inVolume, 1f, 0f);
        }

        public static AudioSource PlayMusic(AudioClip inClip, string subLayer, bool inLoop, float inVolume = 1f)
        {
            return Play(null, inClip, subLayer, Kind.Music, inLoop, inVolume, 1f, 0f);
        }

        /// <summary>
        /// Plays a clip, or a sound by name (a clip named after it), on a new AudioSource; a delay
        /// (seconds) postpones its end by as much.
        /// </summary>
        static AudioSource Play(string inName, AudioClip inClip, string inCategory, Kind inKind, bool inLoop, float inVolume, float inPitch, float inDelay)
        {
            if (inClip == null)
            {
                // When no clip is given, an empty name plays nothing and returns null.
                if (string.IsNullOrEmpty(inName))
                    return null;
                // The clip made here carries only the name, which Stop(string), Stop(AudioClip)
                // and IsPlayingSound(string) match on.
                inClip = new AudioClip();
                inClip.name = inName;
            }

            if (mAudioObject == null)
            {
                // The object is created on the first play and kept across scene loads. If it is
                // destroyed anyway, the next Play creates a new one with a new AudioUpdater.
                mAudioObject = new GameObject("AudioController");
                UnityEngine.Object.DontDestroyOnLoad(mAudioObject);
                mAudioObject.AddComponent<AudioUpdater>();
            }

            // Each call gets its own source, so the same name can play several times at once, and
            // each copy ends on its own.
            AudioSource source = mAudioObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = inClip;
            source.loop = inLoop;
            source.pitch = inPitch;
            // Mutes apply from the start: a muted sound still plays at volume 0 and keeps its
            // entry.
            source.volume = GetVolume(inKind, inVolume);
            source.Play();

            Playing playing = new Playing();
            playing._Name = inClip.name;
            playing._Category = inCategory;
            playing._Kind = inKind;
            playing._Source = source;
            playing._Volume = inVolume;
            // A 3 s clip at pitch 1.5 with a 0.5 s delay ends at now + 0.5 + 2 = now + 2.5. A
            // negative delay counts as 0, and a pitch of 0 or below uses the clip's plain length.
            playing._EndTime = Time.realtimeSinceStartup + Mathf.Max(0f, inDelay)
                               + (inPitch > 0f ? inClip.length / inPitch : inClip.length);
            mPlaying.Add(playing);

            RaiseSoundEvent(inClip, SoundEvent.Start);
            return source;
        }
        #endregion

        #region Stop
        public static void Stop(string inName)
        {
            // This ends every entry with that name, whatever its category or kind.
            StopWhere(p => p._Name == inName);
        }

        public static void Stop(AudioClip inClip)
        {
            if (inClip != null)
                StopWhere(p => p._Source != null && (p._Source.clip == inClip || p._Name == inClip.name));
        }

        public static void Stop(AudioSource inSource)
        {
            if (inSource != null)
                StopWhere(p => p._Source == inSource);
        }

        public static void StopCategory(string inCategory)
        {
            StopWhere(p => p._Category == inCategory);
        }

        public static void StopMusic(string inName)
        {
            StopWhere(p => p._Kind == Kind.Music && p._Name == inName);
        }

        static void StopWhere(Predicate<Playing> inMatch)
        {
            // Matches are collected first, because End removes entries from mPlaying, and the list
            // must not change while it is being searched.
            List<Playing> stopped = mPlaying.FindAll(inMatch);
            for (int i = 0; i < stopped.Count; i++)
                End(stopped[i]);
        }

        static void End(Playing inPlaying)
        {
            // The entry is removed before the End event, so a listener that calls Stop or a query
            // no longer finds it.
            mPlaying.Remove(inPlaying);
            AudioClip clip = null;
            if (inPlaying._Source != null)
            {
                clip = inPlaying._Source.clip;
                inPlaying._Source.Stop();
                // Only the component is destroyed; the shared object stays. The clip was read
                // beforehand, and an entry whose source is already gone raises no End event.
                UnityEngine.Object.Destroy(inPlaying._Source);
            }
            if (clip != null)
                RaiseSoundEvent(clip, SoundEvent.End);
        }

        static void EndFinishedSounds()
        {
            float now = Time.realtimeSinceStartup;
            // Looping sounds never end by time, only through Stop or when their source is gone.
            List<Playing> finished = mPlaying.FindAll(p => p._Source == null
                                                           || (!p._Source.loop && now >= p._EndTime));
            for (int i = 0; i < finished.Count; i++)
                End(finished[i]);
        }

        static void RaiseSoundEvent(AudioClip inClip, SoundEvent inEvent)
        {
            if (OnAudioClipSoundEvent != null)
                OnAudioClipSoundEvent(inClip, inEvent);
        }
        #endregion

        #region Queries
        public static bool IsPlayingSound(string inName)
        {
            // An entry whose source exists but has stopped playing reads false here.
            return mPlaying.Exists(p => p._Name == inName && p._Source != null && p._Source.isPlaying);
        }

        public static bool IsPlayingSound(AudioClip inClip)
        {
            // This compares the clip object only, unlike Stop(AudioClip). A sound started by name
            // has its own new clip object, so a different clip with the same name never matches.
            return inClip != null && mPlaying.Exists(p => p._Source != null && p._Source.clip == inClip && p._Source.isPlaying);
        }

        public static bool IsPlayingMusic(AudioClip inClip)
        {
            return inClip != null && mPlaying.Exists(p => p._Kind == Kind.Music && p._Source != null
                                                         && p._Source.clip == inClip && p._Source.isPlaying);
        }
        #endregion
    }
}

/*
 * Drives the career map's background music from the camera's depth across a row of stages, with
 * one track per stage. FadeBGMusic is called repeatedly with the same ordered stage list. It
 * starts the current stage's track once, switches tracks when the camera crosses a stage's start
 * or end marker, and otherwise sets the playing track's volume. Tracks must be added with AddMusic
 * in the same index order as the stages, because both lists are read with one shared stage index.
 */
using UnityEngine;
using SelneRa;
using System.Collections.Generic;
public class CareerMapAudioManager : MonoBehaviour
{
	/// <summary>
	/// Static, so once any instance has started music, every later instance skips the first play.
	/// </summary>
	public static bool _FadeBGStarted = false;
	private int mVisibleStageIndex = 0;
	private AudioSource mAudio;
	private float mVolume = 0;
	[Range(0.0f,1.0f)]public float _MinVolume = 0.05f;
	[Range(0.0f,1.0f)]public float _MaxVolume = 1.0f;
	private float mCameraPosZ;
	private float mStartPosZ;
	private float mEndPosZ;
	private float mMidPosZ;
	[Range(-20.0f,20.0f)]public float _MainMenuBGVolume = 1.0f;
	private List<AudioClip> mSoundTracks = new List<AudioClip>();
	public void FadeBGMusic(List<CareerStage> careerStage, Transform camera)
	{
		if(careerStage.Count > 0 && careerStage[mVisibleStageIndex] != null)
		{
			if(!AudioController.SoundMuted)
			{
				mCameraPosZ = camera.position.z;
			mStartPosZ = careerStage[mVisibleStageIndex]._StartMarker.position.z;
			mEndPosZ = careerStage[mVisibleStageIndex]._EndMarker.position.z;
			mMidPosZ = careerStage[mVisibleStageIndex].transform.position.z;
			// Volume peaks at the stage's middle marker and falls off toward both ends. With start
			// 0, mid 50 and end 100, a camera at 20 gives a ratio of 0.2, which is below 0.5, so
			// the volume is 20/50 = 0.4. A camera at 80 gives (80-100)/(50-100) = 0.4.
			mVolume = ((mCameraPosZ - mStartPosZ) / (mEndPosZ - mStartPosZ));
			if(mVolume < 0.5f)
			{
				mVolume = ((mCameraPosZ - mStartPosZ) / (mMidPosZ - mStartPosZ));
			}
			else
			{
				mVolume = ((mCameraPosZ - mEndPosZ) / (mMidPosZ - mEndPosZ));
			}
			if(!_FadeBGStarted && mVisibleStageIndex < mSoundTracks.Count)
			{
				mAudio = AudioController.PlayMusic(mSoundTracks[mVisibleStageIndex], "Enviormental", true, 1.0f);
				_FadeBGStarted = true;
			}
			// Crossing the end marker moves to the next stage and crossing the start marker moves
			// to the previous one. The old track stops, the new one starts at volume 0, and the
			// fade waits until a later call.
			if(camera.position.z > careerStage[mVisibleStageIndex]._EndMarker.position.z && mVisibleStageIndex < careerStage.Count - 1)
			{
				AudioController.Stop(mSoundTracks[mVisibleStageIndex]);
				mVisibleStageIndex++;
				mAudio = AudioController.PlayMusic(mSoundTracks[mVisibleStageIndex], "Enviormental", true, 0.0f);
			}
			else if(camera.position.z < careerStage[mVisibleStageIndex]._StartMarker.position.z && mVisibleStageIndex > 0)
			{
				AudioController.Stop(mSoundTracks[mVisibleStageIndex]);
				mVisibleStageIndex--;
				mAudio = AudioController.PlayMusic(mSoundTracks[mVisibleStageIndex], "Enviormental", true, 0.0f);
			}
			else
			{
				// A camera sitting on a marker gives 0, which is raised to _MinVolume (0.05 by
				// default).
				if(mVolume < _MinVolume)
				{
					mVolume = _MinVolume;
				}
				else if(mVolume > _MaxVolume)
				{
					mVolume = _MaxVolume;
				}
				mAudio.volume = mVolume;
			}
			}
		}
	}
	public void StopAllCareerMapSFX()
	{
		foreach(AudioClip audioTrack in mSoundTracks)
		{
			AudioController.Stop(audioTrack);
		}
		if(!AudioController.MusicMuted)
		{
			AudioController.MusicVolume = 0;
		}
	}
	public void AddMusic(AudioClip clip, int index)
	{
		mSoundTracks.Insert(index, clip);
	}
}

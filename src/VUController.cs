/*
 * Mixes sample buffers queued by VUMeter components into the audio passing through this object's
 * filter and turns the loudest mixed sample into a decibel reading. Queued buffers live in a
 * static list that this filter adds in, clamps at 1 and then empties. LevelUpdater converts the
 * peak every 0.2 seconds and resets it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class VUController : MonoBehaviour
{
    public float decibelLevelMeter;
    private static List<float[]> systemSamples;
    private static float highestLevel;

    // Use this for initialization
    void Start()
    {
        // Start creates the shared list, so AddAudioSourceData must not be called before it runs.
        systemSamples = new List<float[]>();
        highestLevel = 0.0f;
        decibelLevelMeter = 0.0f;
        StartCoroutine("LevelUpdater");
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnAudioFilterRead(float[] audioData, int channels)
    {
        int count = 0;
        count = audioData.Length;

        foreach (float[] info in systemSamples)
        {
            for (int index = 0; index < info.Length; index++)
            {
                // Queued samples beyond this buffer's length are dropped.
                if (index < count)
                {
                    audioData[index] += info[index];
                    if (audioData[index] > 1.0f)
                    {
                        audioData[index] = 1.0f;
                    }

                    if (audioData[index] > highestLevel)
                    {
                        highestLevel = audioData[index];
                    }

                }
            }
        }
        systemSamples = new List<float[]>();
    }

    public static void AddAudioSourceData(float[] dataFromSource)
    {
        // Stores a copy, so later writes to the caller's array do not change the queued samples.
        float[] dataForArray = new float[dataFromSource.Length];
        System.Array.Copy(dataFromSource, dataForArray, dataFromSource.Length);
        systemSamples.Add(dataForArray);
    }

    private IEnumerator LevelUpdater()
    {
        float levelInDecibels = 0.0f;
        while (true)
        {
            // A peak of 0.5 gives 20 × log10(0.5) ≈ -6 dB and a peak of 1 gives 0 dB, while a peak
            // of 0 gives negative infinity.
            levelInDecibels = 20 * Mathf.Log(highestLevel, 10.0f);
            decibelLevelMeter = levelInDecibels;
            highestLevel = 0f;
            yield return new WaitForSeconds(0.2f);
        }

    }
}

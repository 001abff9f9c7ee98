using UnityEngine;

public class VUMeter : MonoBehaviour
{
    public float currentLevel;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Runs on the audio thread and forwards this source's samples to the shared meter.
    /// </summary>
    void OnAudioFilterRead(float[] audioData, int channels)
    {
        VUController.AddAudioSourceData(audioData);
    }
}

using UnityEngine;
using System.IO;
using SelneRa.SoccerHeroes;

/**
 * Simple script for capturing incremental frames from the screen
 *
 * How to use:
 * * Attach this script to the root game object
 * * Call 'CaptureFrames.StartCapture(int frameRate)' to start capture, or use 'CaptureFrames.mInstance._FrameRate'
 * * Call 'CaptureFrames.EndCapture()' OnDestroy of Game to complete the recording. This step is optional, you can end the capture manually by destroying the CaptureFrames instance.
 */
public class CaptureFrames : BaseBehaviour
{
    /// <summary>
    /// Whichever instance woke last owns this field.
    /// </summary>
    public static CaptureFrames mInstance = null;
    public string _OutFolder = "ScreenshotFolder";
    public int _FrameRate = 25;

    void Awake ()
    {
        mInstance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Game time then advances a fixed 1/_FrameRate per frame regardless of real time. At 25,
        // each saved frame is 0.04 s of game time.
        Time.captureFramerate = _FrameRate;

        // The folder is relative, and creating it again when it already exists does nothing.
        System.IO.Directory.CreateDirectory( _OutFolder );
    }

    // Update is called once per frame
    void Update ()
    {
        // Append filename frame count
        string     name = string.Format( "{0}/{1:D04} shot.png", _OutFolder, Time.frameCount );
        // Capture the screenshot to the specified file.
        ScreenCapture.CaptureScreenshot( name );
    }

    /// <summary>
    /// This will start capturing the screenshots
    /// </summary>
    /// <param name="frameRate">the number of frames to be captured per second.</param>
    public static void StartCapture ( int frameRate = 25 )
    {
        if( mInstance == null )
        {
            // AddComponent runs Awake immediately, which also sets mInstance.
            mInstance = new GameObject( "CaptureFrames" ).AddComponent<CaptureFrames>();
        }

        mInstance._FrameRate = frameRate;

        Time.captureFramerate = mInstance._FrameRate;
    }

    /// <summary>
    /// This will end the recording.
    /// </summary>
    public static void EndCapture ()
    {
        if( mInstance != null )
        {
            Destroy( mInstance.gameObject );
        }

        // Destroy is deferred to the end of the frame, so one more frame can still be saved.
        mInstance = null;
    }
}

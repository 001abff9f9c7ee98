/*
 * Writes timing checkpoints to Unity's console and to TimeLogger.txt under the persistent data
 * path. Init turns logging on, creates or truncates the file, and hooks app quit so the writer is
 * closed. Log does nothing until logging is enabled. With fromStart, it logs seconds since app
 * start; otherwise it logs seconds since the previous interval log or Init, then moves that mark
 * forward.
 */
using System;
using System.IO;
using UnityEngine;

namespace SelneRa
{
    public static class TimeLogger
    {
        private static DateTime     mLastAccessTime = DateTime.Now;
        private static StreamWriter mWriter = null;
        public static bool          _LoggingEnabled = false;

        public static void Log(string inTag, bool fromStart)
        {
            if (_LoggingEnabled == false)
                return;

            if (fromStart)
            {
                mWriter.WriteLine(inTag + " : " + Time.realtimeSinceStartup);
                Debug.Log(inTag + " : " + Time.realtimeSinceStartup);
            }
            else
            {
                mWriter.WriteLine(inTag + " : " + (DateTime.Now - mLastAccessTime).TotalSeconds);
                Debug.Log(inTag + " : " + (DateTime.Now - mLastAccessTime).TotalSeconds);
                // Only this branch moves the mark, so fromStart calls do not split the interval.
                mLastAccessTime = DateTime.Now;
            }
        }

        internal static void Init()
        {
            _LoggingEnabled = true;
            mLastAccessTime = DateTime.Now;
            if (!Directory.Exists(PlatformUtilities.GetPersistentDataPath()))
            {
                Directory.CreateDirectory(PlatformUtilities.GetPersistentDataPath());
            }
            // File.Create overwrites any existing file, so each Init starts a fresh log.
            FileStream fileStream = File.Create(PlatformUtilities.GetPersistentDataPath() + "/TimeLogger.txt");
            mWriter = new StreamWriter(fileStream);
            // Each line is pushed through to the file as soon as it is written.
            mWriter.AutoFlush = true;
            UtBehaviour.OnAppQuit += OnApplicationQuit;
        }

        private static void OnApplicationQuit()
        {
            if (mWriter != null)
            {
                mWriter.Flush();
                mWriter.Close();
            }
        }

    }
}

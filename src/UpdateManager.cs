using System;
using System.Collections.Generic;

/// <summary>
/// Tells listeners that a data file has a version to read. The files ship with the game, so each
/// is current when a listener is added: the listener is called at once with the file's name.
/// </summary>
public static class UpdateManager
{
    static readonly Dictionary<string, Action<string>> mListeners = new Dictionary<string, Action<string>>();

    public static void AddUpdateListener(string inFileName, Action<string> inListener)
    {
        if (string.IsNullOrEmpty(inFileName) || inListener == null)
            return;

        Action<string> listeners;
        mListeners.TryGetValue(inFileName, out listeners);
        mListeners[inFileName] = listeners + inListener;

        inListener(inFileName);
    }

    public static void RemoveUpdateListener(string inFileName, Action<string> inListener)
    {
        Action<string> listeners;
        if (string.IsNullOrEmpty(inFileName) || !mListeners.TryGetValue(inFileName, out listeners))
            return;

        listeners -= inListener;
        if (listeners == null)
            mListeners.Remove(inFileName);
        else
            mListeners[inFileName] = listeners;
    }
}

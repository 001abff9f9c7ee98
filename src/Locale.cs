using System;

/// <summary>
/// A text id for one language, in the sale promotion data (the title or banner shown when the
/// game's language is Language).
/// </summary>
[Serializable]
public class Locale
{
    public string ID;
    public string Language;
}

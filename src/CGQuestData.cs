using System;
using System.Collections.Generic;

/// <summary>
/// The quest of a career match: the rounds played one after the other.
/// </summary>
[Serializable]
public class CGQuestData
{
    public List<RoundData> _RoundData = new List<RoundData>();

    public int GetNumberOfRounds()
    {
        return _RoundData != null ? _RoundData.Count : 0;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the avatars of the other players shown in menus and cutscenes (opponents, tournament
/// rivals, the two avatars of the gender choice), one PrototypeChallenger per user ID, built from
/// the male or female challenger prefab. Challengers are parked under this object and placed on
/// scene markers when a screen shows them.
/// </summary>
public class ChallengerMannequin : Singleton<ChallengerMannequin>
{
    public GameObject _MaleChallengerPrefab;
    public GameObject _FemaleChallengerPrefab;

    Dictionary<string, PrototypeChallenger> mChallengers = new Dictionary<string, PrototypeChallenger>();

    void Awake()
    {
        RegisterSingleton(this);
    }

    /// <summary>
    /// The challenger of that user, or null.
    /// </summary>
    public PrototypeChallenger GetChallenger(string inUserID)
    {
        PrototypeChallenger challenger = null;
        if (inUserID != null && mChallengers.TryGetValue(inUserID, out challenger) && challenger == null)
        {
            // Destroyed from outside (a scene change): forget it.
            mChallengers.Remove(inUserID);
        }
        return challenger;
    }

    public List<PrototypeChallenger> GetAllChallenger()
    {
        List<PrototypeChallenger> challengers = new List<PrototypeChallenger>();
        foreach (PrototypeChallenger challenger in mChallengers.Values)
        {
            if (challenger != null)
            {
                challengers.Add(challenger);
            }
        }
        return challengers;
    }

    /// <summary>
    /// Builds the user's challenger from the prefab of that gender ("Female", anything else is
    /// male) and parks it here; a user who already has one keeps it.
    /// </summary>
    public void CreateNewChallenger(string inUserID, string inGender)
    {
        if (inUserID == null || GetChallenger(inUserID) != null)
        {
            return;
        }

        GameObject prefab = inGender == SelneRa.SoccerHeroes.Gameplay.Avatar.Gender._Female ? _FemaleChallengerPrefab : _MaleChallengerPrefab;
        if (prefab == null)
        {
            SelneRa.CGDebug.LogException("No challenger prefab for gender " + inGender, SelneRa.CGDebug.Priority.High);
            return;
        }

        GameObject go = Instantiate(prefab, transform) as GameObject;
        go.name = "Challenger-" + inUserID;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        PrototypeChallenger challenger = go.GetComponent<PrototypeChallenger>();
        if (challenger == null)
        {
            Destroy(go);
            return;
        }

        challenger.mChallengerID = inUserID;
        if (challenger._OutfitData == null)
        {
            challenger._OutfitData = CreateBlankOutfit();
        }
        mChallengers[inUserID] = challenger;
    }

    /// <summary>
    /// An outfit whose pieces have no ID, so that the first real outfit loads every piece.
    /// </summary>
    static OutfitData CreateBlankOutfit()
    {
        OutfitData outfit = new OutfitData();
        outfit.shirt = new Shirt();
        outfit.shorts = new Shorts();
        outfit.socks = new Socks();
        outfit.shoes = new Shoes();
        outfit.hair = new Hair();
        outfit.skin = new Skin();
        outfit.eyewear = new Eyewear();
        outfit.Face = new Face();
        return outfit;
    }

    /// <summary>
    /// Dresses the user's challenger; inOnReady is called once every piece has loaded.
    /// </summary>
    public void LoadChallengerOutfit(string inUserID, OutfitData inOutfit, Action<PrototypeChallenger> inOnReady)
    {
        PrototypeChallenger challenger = GetChallenger(inUserID);
        if (challenger == null || inOutfit == null)
        {
            return;
        }
        challenger.OnChallengerOutfitReady = inOnReady;
        challenger.LoadOutfit(inOutfit);
    }

    /// <summary>
    /// Shows the user's challenger on the marker (built first if needed). A null marker leaves it
    /// where it is.
    /// </summary>
    public void PlaceChallengerOnMarker(Transform inMarker, string inUserID, string inGender)
    {
        CreateNewChallenger(inUserID, inGender);
        PrototypeChallenger challenger = GetChallenger(inUserID);
        if (challenger == null)
        {
            return;
        }

        if (inMarker != null)
        {
            challenger.transform.parent = inMarker;
            challenger.transform.localPosition = Vector3.zero;
            challenger.transform.localRotation = Quaternion.identity;
        }
        challenger.gameObject.SetActive(true);
    }

    public void SetPositionModeOfChallenger(string inUserID, PositionMode inMode)
    {
        PrototypeChallenger challenger = GetChallenger(inUserID);
        if (challenger != null)
        {
            challenger.SetPositionMode(inMode);
        }
    }

    /// <summary>
    /// Brings every challenger back from its marker to this object.
    /// </summary>
    public void ResetAllChallengerPosition()
    {
        foreach (PrototypeChallenger challenger in GetAllChallenger())
        {
            challenger.transform.parent = transform;
            challenger.transform.localPosition = Vector3.zero;
            challenger.transform.localRotation = Quaternion.identity;
        }
    }

    public void RemoveChallenger(string inUserID)
    {
        PrototypeChallenger challenger = GetChallenger(inUserID);
        if (inUserID != null)
        {
            mChallengers.Remove(inUserID);
        }
        if (challenger != null)
        {
            Destroy(challenger.gameObject);
        }
    }

    /// <summary>
    /// Removes every challenger.
    /// </summary>
    public void ResetChallengers()
    {
        foreach (PrototypeChallenger challenger in GetAllChallenger())
        {
            Destroy(challenger.gameObject);
        }
        mChallengers.Clear();
    }
}

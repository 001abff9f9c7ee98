/*
 * Drives crowd shader materials from two values between 0 and 1. Loyalty is rounded to fifths and
 * written to each material's "_Amount", and excitement sets its "_Speed" between 10 and 25. In a
 * friendly match, both values are derived from the shared match state when a scenario starts, and
 * the inspector test fields can override them every frame. Materials are supplied from outside
 * through UpdateCrowdMaterials, and crowd colors are copied from the mannequin's shirt material.
 * Listeners receive the unrounded values through the two update events.
 */
using UnityEngine;
using System;

public class CrowdManager : Singleton<CrowdManager> {

    public event Action<float> OnExcitementUpdate;
    [Range(0f, 1f)]
    public float testExcitement;

    public event Action<float> OnLoyaltyUpdate;
    [Range(0f, 1f)]
    public float testLoyalty;

    public bool testValues = false;

    private float _excitement = 0;
    private float _loyalty = 0;

    /// <summary>
    /// Starts empty, so the refresh loops do nothing until UpdateCrowdMaterials supplies materials;
    /// null entries are skipped everywhere.
    /// </summary>
    private Material[] crowdMaterials = new Material[] { };
    /// <summary>
    /// Parallel to CROWD_PROPERTIES: the shirt color at index j is written to the crowd property at
    /// the same index.
    /// </summary>
    private string[] SHIRT_PROPERTIES = new [] { "_FanColor1", "_FanColor2", "_FanColor3", "_FanColor4", "_FanColor5" };
    private string[] CROWD_PROPERTIES = new [] { "_HeroColor", "_Color1", "_Color2", "_Color3", "_Color4" };

    private float MIN_CROWD_SPEED = 10f;
    private float MAX_CROWD_SPEED = 25f;

    private int COLOR_COUNT = 5;

    private MatchData.Type _currentMatchType;
    
    void Awake () {
        RegisterSingleton (this);
    }

    public void MatchInitialized (MatchData.Type matchType) {
        _currentMatchType = matchType;
    }

    public float Loyalty {
        get { return _loyalty; }
        // The refresh runs only on a change, so materials handed over later keep their old
        // "_Amount" until the value moves again.
        set {
            if (value != _loyalty)
                RefreshLoyalty (value);
        }
    }

    public void UpdateCrowdMaterials (Material[] mats) {
        crowdMaterials = mats;

        UpdateCrowdColors ();
    }

    public float Excitement {
        get { return _excitement; }
        set {
            if (value != _excitement)
                RefreshExcitement (value);
        }
    }

    public void ScenarioInitialized () {
        if (_currentMatchType == MatchData.Type.Friendly) {
            int currentScenario = StageManager.matchStateData.currentScenario;
            int ScenariosPerMatch = StageManager.matchStateData.ScenariosPerMatch;
            int _misses = StageManager.matchStateData.misses;
            int _goalStreak = StageManager.matchStateData.goalStreak;

            // Example: scenario 6, 2 misses, 10 scenarios per match and a streak of 3 give loyalty
            // (6-2)/10 = 0.4 and excitement (6-2+3)/10 = 0.7; the casts keep the division in
            // floats.
            Loyalty = Mathf.Clamp01 (((float) currentScenario - (float) _misses) / ScenariosPerMatch);
            Excitement = Mathf.Clamp01 (((float) currentScenario - (float) _misses + _goalStreak) / ScenariosPerMatch);
            UpdateCrowdColors ();
        } else if (_currentMatchType == MatchData.Type.Blitz) {

        } else if (_currentMatchType == MatchData.Type.Challenge) {

        }
    }

    void RefreshLoyalty (float newLoyalty) {
        _loyalty = newLoyalty;
        // Snaps to steps of 0.2: 0.37 gives round(1.85) = 2, so 0.4. Mathf.Round sends halves to
        // the even number, so 0.5 gives round(2.5) = 2, also 0.4.
        float roundLoyalty = Mathf.Round (newLoyalty * COLOR_COUNT) / COLOR_COUNT;

        foreach (Material mat in crowdMaterials) {
            if (mat == null)
                continue;

            mat.SetFloat ("_Amount", roundLoyalty);
        }

        if (OnLoyaltyUpdate != null)
            OnLoyaltyUpdate (newLoyalty);
    }

    void RefreshExcitement (float newExcitement) {
        _excitement = newExcitement;
        // Example: excitement 0.4 gives 10 + 0.4 * 15 = 16.
        float speed = Mathf.Lerp (MIN_CROWD_SPEED, MAX_CROWD_SPEED, newExcitement);

        foreach (Material mat in crowdMaterials) {
            if (mat == null)
                continue;

            mat.SetFloat ("_Speed", speed);
        }

        if (OnExcitementUpdate != null)
            OnExcitementUpdate (newExcitement);
    }

    void UpdateCrowdColors () {
        for (int i = 0; i < crowdMaterials.Length; i++) {
            Material mat = crowdMaterials[i];
            if (mat == null)
                continue;

            for (int j = 0; j < 5; j++) {
                // A pair is copied only when the shirt has the source property and this material
                // has the target one; otherwise the crowd color is left unchanged.
                if (Mannequin.Instance.shirtRenderer.material.HasProperty (SHIRT_PROPERTIES[j])
                    && mat.HasProperty (CROWD_PROPERTIES[j])) {
                    Color color = Mannequin.Instance.shirtRenderer.material.GetColor (SHIRT_PROPERTIES[j]);
                    mat.SetColor (CROWD_PROPERTIES[j], color);
                }
            }
        }
    }

    void Update () {
        // While enabled, the inspector values override any match-derived values every frame.
        if (testValues) {
            Excitement = testExcitement;
            Loyalty = testLoyalty;
            UpdateCrowdColors ();
        }
    }
}

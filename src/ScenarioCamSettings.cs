using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's camera settings per kick type, which each scenario takes its own from when it is
/// set up.
/// </summary>
[Serializable]
public class ScenarioCamSettings
{
    [Serializable]
    public class CamSetting
    {
        public KickType _KickType = KickType.FreeKick;
        public Vector3 _Offset = Vector3.zero;
        public float _FieldOfView = 60f;
    }

    public List<CamSetting> _CamSettings = new List<CamSetting>();
}

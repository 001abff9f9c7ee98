/*
 * Holds the quality configuration that QualityManager deserializes from JSON with Json.NET. It
 * covers frame-rate sampling and timing parameters, quality tiers chosen by device model or system
 * memory, and per-platform quality levels keyed by minimum FPS. Properties have private setters
 * and are filled through their JsonProperty attributes.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace SelneRa
{
    [Serializable]
    public class CGQualityConfigs
    {
        [JsonProperty]
        public float MaximumFrameRate { get; private set; }
        [JsonProperty]
        public float MinimumFrameRate { get; private set; }
        /// <summary>
        /// Both times are in seconds. QualityManager waits UpgradeTime before its first FPS-based
        /// adjustment and DegradeTime between later ones.
        /// </summary>
        [JsonProperty]
        public float DegradeTime { get; private set; }
        [JsonProperty]
        public float UpgradeTime { get; private set; }
        /// <summary>
        /// Number of frames counted into one frame-rate sample.
        /// </summary>
        [JsonProperty]
        public int UpdateInterval { get; private set; }
        [JsonProperty]
        public QualityConfig[] QualityConfigs { get; private set; }
        [JsonProperty]
        public GraphicsQualitySetting[] GraphicsQualitySettings { get; private set; }

        /// <summary>
        /// A writable field, because QualityManager switches it off after a quality drop and back
        /// on at menus or at scenario start.
        /// </summary>
        [JsonProperty]
        public bool AutoUpdate = true;
    }

    [Serializable]
    public class QualityConfig
    {
        /// <summary>
        /// Compared against the reported system memory. Tiers are sorted by this value, largest
        /// first, before matching.
        /// </summary>
        [JsonProperty]
        public int MinSystemMemory { get; private set; }
        [JsonProperty]
        public string Tag { get; private set; }
        [JsonProperty]
        public string QualitySetting { get; private set; }
        [JsonProperty]
        public bool ApplyExpensiveChanges { get; private set; }
        /// <summary>
        /// Matched against the device model case-insensitively, and checked before memory is
        /// considered.
        /// </summary>
        [JsonProperty]
        public string[] DeviceModel { get; private set; }
    }

    [Serializable]
    public class GraphicsQualitySetting
    {
        [JsonProperty]
        public PlatformUtilities.Platform Platform { get; private set; }
        /// <summary>
        /// Read from the highest index down. The first entry whose MinFPS the measured rate reaches
        /// is applied.
        /// </summary>
        [JsonProperty]
        public QualitySetting[] Settings { get; private set; }

        public class QualitySetting
        {
            [JsonProperty]
            public int MinFPS { get; private set; }
            [JsonProperty]
            public string Setting { get; private set; }
        }
    }
}

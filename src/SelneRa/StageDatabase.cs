using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelneRa
{
    /// <summary>
    /// The stage unlock data (stage_unlock_data.xml): root StageDatabase, one Stage element per
    /// stage with ID, DisplayName, RequiredBalls, HardCost and AssetPath. The stage manager keeps one in the scene (empty
    /// until the file is loaded).
    /// </summary>
    [System.Serializable]
    [XmlRoot("StageDatabase")]
    public class StageDatabase
    {
        [XmlElement("Stage")]
        public List<StageData> _Stages = new List<StageData>();

        /// <summary>
        /// The stage whose ID is inID (the stage's enum name), null when there is none.
        /// </summary>
        public StageData GetStageDataFromID(string inID)
        {
            if (_Stages == null || string.IsNullOrEmpty(inID))
                return null;

            return _Stages.Find(p => p != null && p._ID == inID);
        }

        /// <summary>
        /// The stage's name on screen; the enum name when the data has none.
        /// </summary>
        public string GetDisaplayName(Stage inStage)
        {
            StageData data = GetStageDataFromID(inStage.ToString());
            if (data != null && !string.IsNullOrEmpty(data._DisplayName))
                return data._DisplayName;

            return inStage.ToString();
        }
    }
}

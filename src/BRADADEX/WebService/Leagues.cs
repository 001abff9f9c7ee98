/*
 * Data object that Newtonsoft fills through private setters: a league id plus promotion and
 * demotion counts and threshold scores.
 */
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
    public class Leagues
    {

        [JsonProperty]
        public string _id { get; private set; }

        [JsonProperty]
        public int promotionCount { get; private set; }

        [JsonProperty]
        public int demotionCount { get; private set; }

        [JsonProperty]
        public int promotionalThresholdScore { get; private set; }

        [JsonProperty]
        public int demotionalThresholdScore { get; private set; }
    }
}

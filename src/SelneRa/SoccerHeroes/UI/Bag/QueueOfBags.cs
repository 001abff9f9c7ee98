namespace SelneRa.SoccerHeroes.UI.Bag {
    /// <summary>
    /// Class to handle queuing lower tier bags that may have been skipper.
    /// </summary>
    public class QueueOfBags {
        /// <summary>
        /// Event or source key of this queue.
        /// </summary>
        public string _RuleKey;

        /// <summary>
        /// Bag Id of this queue.
        /// </summary>
        public string _BagID;

        /// <summary>
        /// Default Consturctor.
        /// </summary>
        public QueueOfBags() {
            
        }

        /// <summary>
        /// Constructor with params.
        /// </summary>
        /// <param name="inRuleKey">Event of source of the in queue.</param>
        /// <param name="inBagID">Bag id of the in queue.</param>
        public QueueOfBags(string inRuleKey, string inBagID) {
            // Pairs the rule key with the bag ID of the queued bag.
            _RuleKey = inRuleKey;
            _BagID = inBagID;
        }
    }
}

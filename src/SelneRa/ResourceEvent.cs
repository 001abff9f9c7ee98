namespace SelneRa
{
    public enum ResourceEvent
    {
        /// <summary>
        /// ERROR is 0, so a default event reads as an error rather than COMPLETE.
        /// </summary>
        ERROR,
        COMPLETE,
        PROGRESS,
        /// <summary>
        /// FAILED and FAIL name the same failure as ERROR: callers test one of the three names, so
        /// a failed load reaches each caller's own failure branch.
        /// </summary>
        FAILED = ERROR,
        FAIL = ERROR
    }
}

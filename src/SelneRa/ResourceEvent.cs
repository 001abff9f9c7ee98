namespace SelneRa
{
    public enum ResourceEvent
    {
        /// <summary>
        /// ERROR is 0, so a default event reads as an error rather than COMPLETE.
        /// </summary>
        ERROR,
        COMPLETE,
        PROGRESS
    }
}

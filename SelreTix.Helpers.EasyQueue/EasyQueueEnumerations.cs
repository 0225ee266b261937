namespace SelreTix.Helpers.EasyQueue
{
    /// <summary>
    /// Statuses of single EasyQueue slots.
    /// </summary>
    public enum EasyQueueSlotStatus
    {
        /// <summary>
        /// Empty is the zero value, so an unset slot status reads as Empty.
        /// </summary>
        Empty,
        Working,
        Stopped,
        Error
    }

    /// <summary>
    /// Statuses of EasyQueue.
    /// </summary>
    public enum EasyQueueStatus
    {
        Idle,
        Running,
        Stopped
    }
}

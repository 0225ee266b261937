using System;
using System.Linq;

namespace SelreTix.Helpers.EasyQueue
{
    /// <summary>
    /// Information on BackgroundWorker from EasyQueue.
    /// </summary>
    public class EasyQueueEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// These defaults matter only until the constructor runs, which always overwrites all four
        /// fields.
        /// </summary>
        private int progressPercentage = 0;
        private int slotIndex = 0;
        private EasyQueueSlotStatus status = EasyQueueSlotStatus.Empty;
        /// <summary>
        /// Typed as object; DummyWorker passes a string here, and consumers must cast it
        /// themselves.
        /// </summary>
        private object userState = null;
        #endregion

        /// <summary>
        /// Creates event data.
        /// </summary>
        /// <param name="SlotIndex">Slot ID of reporting worker.</param>
        /// <param name="Status">Type of event.</param>
        /// <param name="ProgressPercentage">Progress of reporting worker.</param>
        /// <param name="UserState">Plaintext status.</param>
        public EasyQueueEventArgs(int SlotIndex, EasyQueueSlotStatus Status, int ProgressPercentage, object UserState)
        {
            this.SlotIndex = SlotIndex;
            this.Status = Status;
            // Stored as given with no range check, so consumers cannot assume 0 to 100.
            this.ProgressPercentage = ProgressPercentage;
            this.UserState = UserState;
        }

        #region Public properties
        /// <summary>
        /// Gets/sets progress of reporting worker.
        /// </summary>
        public int ProgressPercentage { get { return progressPercentage; } set { progressPercentage = value; } }

        /// <summary>
        /// Gets/sets slot index of reporting worker.
        /// </summary>
        public int SlotIndex { get { return slotIndex; } set { slotIndex = value; } }

        /// <summary>
        /// Gets/sets status type of event.
        /// </summary>
        public EasyQueueSlotStatus Status { get { return status; } set { status = value; } }

        /// <summary>
        /// Gets/sets plaintext status.
        /// </summary>
        public object UserState { get { return userState; } set { userState = value; } }
        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Linq;

namespace SelreTix.Helpers.EasyQueue
{
    /// <summary>
    /// Information on BackgroundWorker from EasyQueue.
    /// </summary>
    public class EasyQueueTaskEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Stays null when the two-argument constructor is used.
        /// </summary>
        private Exception error;
        private int slotIndex;
        private BackgroundWorker worker;
        #endregion

        /// <summary>
        /// Creates event data.
        /// </summary>
        /// <param name="Worker">BackgroundWorker reporting event.</param>
        /// <param name="SlotIndex">Slot ID of reporting worker.</param>
        /// <param name="Error">Error reported by worker.</param>
        public EasyQueueTaskEventArgs(BackgroundWorker Worker, int SlotIndex, Exception Error)
        {
            // No argument is checked, so Worker may be null and SlotIndex may be -1 if the caller
            // passes them.
            this.Worker = Worker;
            this.Error = Error;
            this.SlotIndex = SlotIndex;
        }

        /// <summary>
        /// Creates event data for no-error events.
        /// </summary>
        /// <param name="Worker">BackgroundWorker reporting event.</param>
        /// <param name="SlotIndex">Slot ID of reporting worker.</param>
        public EasyQueueTaskEventArgs(BackgroundWorker Worker, int SlotIndex)
        {
            // Error is left null, which is the only difference from the three-argument
            // constructor.
            this.Worker = Worker;
            this.SlotIndex = SlotIndex;
        }


        #region Public properties
        /// <summary>
        /// Gets/sets occured error.
        /// </summary>
        public Exception Error { get { return error; } set { error = value; } }

        /// <summary>
        /// Gets/sets slot index of reporting worker.
        /// </summary>
        public int SlotIndex { get { return slotIndex; } set { slotIndex = value; } }

        /// <summary>
        /// Gets/sets BackgroundWorker reporting the event.
        /// </summary>
        public BackgroundWorker Worker { get { return worker; } set { worker = value; } }
        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelreTix.Helpers.EasyQueue
{
    /// <summary>
    /// Easy queue that queues and executes BackgroundWorker objects. Slots can be defined.
    /// </summary>
    public class EasyQueue
    {
        #region Properties
        // number of tasks that are done
        private int doneTasks = 0;
        // current status
        private EasyQueueStatus status = EasyQueueStatus.Idle;
        #endregion

        // slot management
        private EasyQueueSlotManager slots = new EasyQueueSlotManager();
        // task management
        private Queue<BackgroundWorker> tasks = new Queue<BackgroundWorker>();
        #region Public properties
        /// <summary>
        /// Returns the number of currently running tasks.
        /// </summary>
        public int ActiveTasks
        {
            // A task counts as active while it holds a slot, from FillSlot until EmptySlot in the
            // completion handler.
            get { return slots.ActiveSlots; }
        }

        /// <summary>
        /// Gets/sets the number of parallel running tasks.
        /// </summary>
        public int AvailableSlots
        {
            get { return slots.AvailableSlots; }
            set { slots.AvailableSlots = value; }
        }

        /// <summary>
        /// Returns the number of done tasks.
        /// </summary>
        public int DoneTasks
        {
            get { return doneTasks; }
            // The setter is public, so resetting this also changes TaskCount, which sums it with
            // the waiting and active counts.
            set { doneTasks = value; }
        }

        /// <summary>
        /// Returns the current queue status.
        /// </summary>
        public EasyQueueStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// Get number of tasks in queue/slots and done/succeded.
        /// </summary>
        public int TaskCount
        {
            // Errored and cancelled tasks count as done too, because the completion handler
            // increments DoneTasks for every ending. For example, 2 done, 3 waiting and 1 active
            // give 6.
            get { return DoneTasks + WaitingTasks + ActiveTasks; }
        }

        /// <summary>
        /// Returns the number of currently waiting tasks in queue.
        /// </summary>
        public int WaitingTasks
        {
            get { return tasks.Count; }
        }
        #endregion

        #region Events
        private EasyQueueOnFinish onFinish;
        /// <summary>
        /// Fires if the queue worked off all tasks.
        /// </summary>
        public event EasyQueueOnFinish OnFinish
        {
            // Subscriptions are changed under lock(this). Raising an event reads the field without
            // that lock.
            add { lock (this) { onFinish += value; } }
            remove { lock (this) { onFinish -= value; } }
        }

        private EasyQueueOnStatusChanged onStatusChanged;
        /// <summary>
        /// Fires if a task has reported a progress.
        /// </summary>
        public event EasyQueueOnStatusChanged OnStatusChanged
        {
            add { lock (this) { onStatusChanged += value; } }
            remove { lock (this) { onStatusChanged -= value; } }
        }

        private EasyQueueOnTaskCancelled onTaskCancelled;
        /// <summary>
        /// Fires if a task gets cancelled.
        /// </summary>
        public event EasyQueueOnTaskCancelled OnTaskCancelled
        {
            add { lock (this) { onTaskCancelled += value; } }
            remove { lock (this) { onTaskCancelled -= value; } }
        }

        private EasyQueueOnTaskError onTaskError;
        /// <summary>
        /// Fires if a task reports an error.
        /// </summary>
        public event EasyQueueOnTaskError OnTaskError
        {
            add { lock (this) { onTaskError += value; } }
            remove { lock (this) { onTaskError -= value; } }
        }

        private EasyQueueOnTaskFinished onTaskFinished;
        /// <summary>
        /// Fires on single task finish.
        /// </summary>
        public event EasyQueueOnTaskFinished OnTaskFinished
        {
            add { lock (this) { onTaskFinished += value; } }
            remove { lock (this) { onTaskFinished -= value; } }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Adds a task to the queue.
        /// </summary>
        /// <param name="TaskWorker">BackgroundWorker containing operation code.</param>
        public void AddTask(BackgroundWorker TaskWorker)
        {
            // A task added after Start is picked up only when feedSlot runs again, which happens
            // after a running task completes. Once OnFinish has fired, nothing starts it until
            // Start is called again.
            tasks.Enqueue(TaskWorker);
        }

        /// <summary>
        /// Start queue.
        /// </summary>
        public void Start()
        {
            // At least one slot is required. The check runs before the status changes, so a failed
            // Start leaves the status as it was.
            if (AvailableSlots <= 0) throw new Exception("At least one slot must be available to start the queue.");
            slots.AvailableSlots = AvailableSlots;

            status = EasyQueueStatus.Running;
            // Status must be Running before feeding, because feedSlot returns immediately in any
            // other state.
            feedSlot();
        }

        /// <summary>
        /// Sets queue into stopped mode. No further tasks are started. Cancels running tasks from queue.
        /// </summary>
        public void Stop()
        {
            // The status changes first so that feedSlot starts no further task and progress events
            // are dropped. Completion events of cancelled workers are still handled and still
            // raise OnTaskCancelled, but OnFinish is never raised.
            status = EasyQueueStatus.Stopped;

            // Empty slots come through as null and are skipped.
            foreach (BackgroundWorker bw in slots)
            {
                // if slot active, cancel task
                if (bw != null)
                {
                    // CancelAsync only sets CancellationPending. The worker has to check it, and
                    // the slot is freed later in Task_RunWorkerCompleted.
                    bw.CancelAsync();
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Feeds free task slots with new queued tasks.
        /// </summary>
        private void feedSlot()
        {
            // new BackgroundWorker handling (synchronized)
            BackgroundWorker newBW = null;
            // This stays -1 when no task is taken. feedSlot calls itself after each start, so one
            // call fills every free slot; the recursion ends when the queue is empty or no slot is
            // free.
            int taskSlotIndex = -1;

            lock (tasks)
            {
                // no more task scheduling (prevent double feedback loop call)
                if (Status != EasyQueueStatus.Running) return;

                // queue empty AND slots empty => queue worked out => done
                if (tasks.Count <= 0 && slots.AllSlotsEmpty)
                {
                    // This is raised inside the lock and only while Running, so a stopped queue
                    // never reports OnFinish. With an empty queue at Start it fires at once,
                    // within Start.
                    FireTriggerQueueFinished();
                    return;
                }

                // queue empty => nothing more to do
                if (tasks.Count <= 0) return;

                // queue has tasks AND no slots are free => nothing to do
                if (!slots.IsSlotFree) return;

                // queue has tasks AND slots are free => fill free slots => dequeue new task
                newBW = tasks.Dequeue();

                // track worker progress and finish events
                newBW.ProgressChanged += new ProgressChangedEventHandler(Task_ProgressChanged);
                newBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Task_RunWorkerCompleted);

                // The slot index returned here identifies the task in every event raised for it.
                taskSlotIndex = slots.FillSlot(newBW);
            }

            // work new action (not synchronized)
            if (newBW != null)
            {
                // The slot is announced as Working with progress 0 and no UserState before the
                // worker starts.
                if (onStatusChanged != null)
                    onStatusChanged(this, new EasyQueueEventArgs(taskSlotIndex, EasyQueueSlotStatus.Working, 0, null));
                // The worker is started outside the lock. RunWorkerAsync throws
                // InvalidOperationException if this worker is already busy.
                newBW.RunWorkerAsync();
            }

            // next feedSlot call
            feedSlot();
        }

        /// <summary>
        /// Executes single item of OnFinish event.
        /// </summary>
        private void FireTriggerQueueFinished()
        {
            if (onFinish != null)
                onFinish(this, new EventArgs());
        }

        /// <summary>
        /// Task reports progress.
        /// </summary>
        /// <param name="sender">Worker that sent this event.</param>
        /// <param name="e">Event data.</param>
        private void Task_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // instantaneously lock any event firing if queue is stopped
            if (Status != EasyQueueStatus.Running) return;

            // evaluate which slot reported event
            BackgroundWorker bw = (BackgroundWorker)sender;
            int taskSlotIndex = slots.GetSlotIndex(bw);

            // fire event
            if (onStatusChanged != null)
            {
                onStatusChanged(this, new EasyQueueEventArgs(taskSlotIndex, EasyQueueSlotStatus.Working, e.ProgressPercentage, e.UserState));
            }

        }

        /// <summary>
        /// Task ends, for whatever reason.
        /// </summary>
        /// <param name="sender">Worker that sent this event.</param>
        /// <param name="e">Event data.</param>
        private void Task_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // evaluate which slot ended
            BackgroundWorker bw = (BackgroundWorker)sender;
            // The slot index is looked up before EmptySlot clears the slot. BackgroundWorker
            // raises this event on the synchronization context captured by RunWorkerAsync, which
            // is the UI thread when the worker was started from a WinForms thread.
            int taskSlotIndex = slots.GetSlotIndex(bw);

            // error?
            if (e.Error != null)
            {
                // An error wins over cancellation, so a worker that threw after a cancel request
                // is reported as an error.
                if (onStatusChanged != null)
                    onStatusChanged(this, new EasyQueueEventArgs(taskSlotIndex, EasyQueueSlotStatus.Error, 0, null));
                if (onTaskError != null)
                    onTaskError(this, new EasyQueueTaskEventArgs(bw, taskSlotIndex, e.Error));
            }

            // stopped manually?
            else if (e.Cancelled)
            {
                if (onStatusChanged != null)
                    onStatusChanged(this, new EasyQueueEventArgs(taskSlotIndex, EasyQueueSlotStatus.Stopped, 0, null));
                if (onTaskCancelled != null)
                    onTaskCancelled(this, new EasyQueueTaskEventArgs(bw, taskSlotIndex));
            }

            // no errors?
            else if (onTaskFinished != null)
            {
                // The Empty status is raised only when an OnTaskFinished handler is attached.
                if (onStatusChanged != null)
                    onStatusChanged(this, new EasyQueueEventArgs(taskSlotIndex, EasyQueueSlotStatus.Empty, 0, null));
                onTaskFinished(this, new EasyQueueTaskEventArgs(bw, taskSlotIndex));
            }

            // empty affected slot + handle maintenance
            slots.EmptySlot(taskSlotIndex);
            // This counts every ending, whether success, error or cancellation.
            DoneTasks++;

            // load new slots
            feedSlot();
        }
        #endregion
    }
}

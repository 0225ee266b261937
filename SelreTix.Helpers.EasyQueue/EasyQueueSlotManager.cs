using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelreTix.Helpers.EasyQueue
{
    /// <summary>
    /// Manager for easyQueue slots.
    /// </summary>
    internal class EasyQueueSlotManager : IEnumerable<BackgroundWorker>
    {
        #region Properties
        /// <summary>
        /// Keys are always exactly 0 to availableSlots - 1, because only the AvailableSlots setter
        /// adds them; every index loop below relies on this to read slots[i].
        /// </summary>
        private int availableSlots = 0;
        private Dictionary<int, BackgroundWorker> slots = new Dictionary<int, BackgroundWorker>();
        #endregion

        #region Public properties
        /// <summary>
        /// Returns number of occupied slots.
        /// </summary>
        public int ActiveSlots { get { return AvailableSlots - FreeSlots; } }

        /// <summary>
        /// Returns true if all tasks are finished.
        /// </summary>
        internal bool AllSlotsEmpty { get { return AvailableSlots == FreeSlots; } }

        /// <summary>
        /// Gets/sets number of total slots.
        /// </summary>
        internal int AvailableSlots
        {
            get { return availableSlots; }
            set
            {
                // Setting this drops every current assignment, including running workers, without
                // stopping them. Zero leaves no slots, so FillSlot always returns -1.
                availableSlots = value;
                slots.Clear();

                // create slots
                for (int i = 0; i < availableSlots; i++)
                {
                    slots.Add(i, null);
                }
            }
        }

        /// <summary>
        /// Returns number of free slots.
        /// </summary>
        public int FreeSlots
        {
            get
            {
                // Counts null entries on every call. With 4 slots and one worker this gives 3
                // free, so ActiveSlots is 1.
                int x = 0;
                foreach (BackgroundWorker bw in slots.Values)
                {
                    if (bw == null) x++;
                }

                return x;
            }
        }

        /// <summary>
        /// Returns true if at least one slot is free.
        /// </summary>
        public bool IsSlotFree { get { return FreeSlots > 0; } }

        #endregion

        public IEnumerator<BackgroundWorker> GetEnumerator()
        {
            // Empty slots are yielded as null, so callers must skip nulls.
            return slots.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Empties slot where task is located.
        /// </summary>
        /// <param name="Task">Task that is located in slot.</param>
        internal void EmptySlot(BackgroundWorker Task)
        {
            // Compares by reference and clears every slot holding this worker. An unknown worker
            // leaves everything unchanged.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == Task)
                {
                    slots[i] = null;
                }
            }
        }

        /// <summary>
        /// Empties slot by index.
        /// </summary>
        /// <param name="Index">Index of slot to empty.</param>
        internal void EmptySlot(int Index)
        {
            // An index outside 0 to Count - 1 changes nothing and throws nothing.
            for (int i = 0; i < slots.Count; i++)
            {
                if (i == Index)
                {
                    slots[i] = null;
                }
            }
        }

        /// <summary>
        /// Fills slot with Task.
        /// </summary>
        /// <param name="Task">Task to fill.</param>
        /// <returns>Assigned slot ID, or -1 if no slot is free.</returns>
        internal int FillSlot(BackgroundWorker Task)
        {
            // Takes the lowest free index. Duplicates are not checked, so the same worker can
            // occupy two slots.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == null)
                {
                    slots[i] = Task;
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets slot ID by task/BackgroundWorker.
        /// </summary>
        /// <param name="Task">Task/BackgroundWorker to get slot ID from.</param>
        /// <returns>Slot ID of specified task, or -1 if not found.</returns>
        internal int GetSlotIndex(BackgroundWorker Task)
        {
            // Returns the lowest matching index. Passing null returns the first empty slot, not
            // -1.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == Task)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

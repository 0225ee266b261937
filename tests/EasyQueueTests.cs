using System;
using System.Collections.Generic;
using System.Threading;
using SelreTix.Helpers.EasyQueue;
using SelreTix.Web.Downloader;
using Xunit;

namespace Tests
{
    public class EasyQueueTests
    {
        [Fact]
        public void RunsMoreTasksThanSlotsThroughToFinish()
        {
            // Five tasks on two slots forces slots to be reused. Status events must only ever name
            // slot 0 or 1.
            EasyQueue queue = new EasyQueue { AvailableSlots = 2 };
            for (int i = 0; i < 5; i++) queue.AddTask(new DummyWorker(1));
            List<int> slots = new List<int>();
            ManualResetEvent finished = new ManualResetEvent(false);
            // The lock guards the list against events coming from several slots at once.
            queue.OnStatusChanged += (sender, e) => { lock (slots) slots.Add(e.SlotIndex); };
            queue.OnFinish += (sender, e) => finished.Set();

            queue.Start();

            // The 30 s cap makes a hung queue fail the test instead of blocking the run.
            Assert.True(finished.WaitOne(30000));
            Assert.Equal(5, queue.DoneTasks);
            Assert.Equal(0, queue.WaitingTasks);
            lock (slots) Assert.All(slots, slot => Assert.InRange(slot, 0, 1));
        }

        [Fact]
        public void ReportsTaskError()
        {
            EasyQueue queue = new EasyQueue { AvailableSlots = 1 };
            // An empty target path makes this task fail with MissingFieldException, which arrives
            // through OnTaskError.
            queue.AddTask(new WebDownloader("http://127.0.0.1/", ""));
            Exception error = null;
            ManualResetEvent failed = new ManualResetEvent(false);
            queue.OnTaskError += (sender, e) => { error = e.Error; failed.Set(); };

            queue.Start();

            Assert.True(failed.WaitOne(30000));
            Assert.IsType<MissingFieldException>(error);
        }

        [Fact]
        public void FailedAndCancelledTasksAreNotReportedAsFinished()
        {
            EasyQueue queue = new EasyQueue { AvailableSlots = 1 };
            queue.AddTask(new WebDownloader("http://127.0.0.1/", ""));
            // With one slot, the failing download runs first and this worker second. Stop cancels
            // the worker, so the ends are Error then Stopped, and neither counts as finished.
            queue.AddTask(new DummyWorker(50));
            List<EasyQueueSlotStatus> ends = new List<EasyQueueSlotStatus>();
            ManualResetEvent working = new ManualResetEvent(false), stopped = new ManualResetEvent(false);
            bool finished = false;
            queue.OnTaskFinished += (sender, e) => finished = true;
            queue.OnStatusChanged += (sender, e) =>
            {
                // Progress above zero shows a task is really running before Stop is called.
                if (e.ProgressPercentage > 0) working.Set();
                if (e.Status == EasyQueueSlotStatus.Error || e.Status == EasyQueueSlotStatus.Stopped) lock (ends) ends.Add(e.Status);
                if (e.Status == EasyQueueSlotStatus.Stopped) stopped.Set();
            };
            queue.Start();
            Assert.True(working.WaitOne(30000));

            queue.Stop();

            Assert.True(stopped.WaitOne(30000));
            Assert.False(finished);
            lock (ends) Assert.Equal(new List<EasyQueueSlotStatus> { EasyQueueSlotStatus.Error, EasyQueueSlotStatus.Stopped }, ends);
        }

        [Fact]
        public void StopCancelsRunningTaskAndStartsNoOther()
        {
            EasyQueue queue = new EasyQueue { AvailableSlots = 1 };
            for (int i = 0; i < 3; i++) queue.AddTask(new DummyWorker(50));
            ManualResetEvent working = new ManualResetEvent(false), cancelled = new ManualResetEvent(false);
            bool finished = false;
            queue.OnStatusChanged += (sender, e) => { if (e.ProgressPercentage > 0) working.Set(); };
            queue.OnTaskCancelled += (sender, e) => cancelled.Set();
            queue.OnFinish += (sender, e) => finished = true;
            queue.Start();
            Assert.True(working.WaitOne(30000));

            queue.Stop();

            Assert.True(cancelled.WaitOne(30000));
            // The pause lets the queue settle after the cancel event before its counters are read.
            // The two tasks never started stay waiting.
            Thread.Sleep(200);
            Assert.Equal(EasyQueueStatus.Stopped, queue.Status);
            Assert.Equal(2, queue.WaitingTasks);
            Assert.Equal(0, queue.ActiveTasks);
            Assert.False(finished);
        }

        [Fact]
        public void StartWithoutSlotsThrows()
        {
            // A queue whose slots were never set refuses to start.
            Assert.Throws<Exception>(() => new EasyQueue().Start());
        }
    }
}

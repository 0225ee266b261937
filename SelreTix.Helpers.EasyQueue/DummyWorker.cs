/*
 * A BackgroundWorker that simulates work by reporting progress from 0 to 100 percent with a text
 * label, sleeping SleepTime milliseconds after each step and stopping early if cancellation is
 * requested.
 */
using System.ComponentModel;
using System.Threading;

namespace SelreTix.Helpers.EasyQueue
{
    public class DummyWorker : BackgroundWorker
    {
        public int SleepTime { get { return sleepTime; } set { sleepTime = value; } }
        private int sleepTime = 100;

        public DummyWorker(int SleepTime)
        {
            // store values
            this.SleepTime = SleepTime;

            // enable BackgroundWorker properties
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // The inclusive bound gives 101 reports, so SleepTime 100 takes about 10.1 seconds.
            for (int i = 0; i <= 100; i++)
            {
                if (CancellationPending)
                {
                    // Setting Cancel makes the completed event report Cancelled instead of
                    // success.
                    e.Cancel = true;
                    return;
                }

                ReportProgress(i, "Dummy - " + i.ToString() + "%");

                Thread.Sleep(SleepTime);
            }
        }
    }
}

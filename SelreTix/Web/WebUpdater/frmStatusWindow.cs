using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SelreTix.Helpers.EasyQueue;
using SelreTix.Web.Downloader;

namespace SelreTix.Web.WebUpdater
{
    /// <summary>
    /// Status window of the WebUpdater: checks the version, asks, downloads the update files and reports the result.
    /// </summary>
    internal class frmStatusWindow : Form
    {
        private readonly WebUpdater updater;
        private readonly Label lblStatus = new Label();
        private readonly GroupBox grpDownload = new GroupBox();
        private readonly Label lblDownload = new Label();
        private readonly ProgressBar prgDownload = new ProgressBar();
        private WebUpdateResult updateResult;
        private EasyQueue queue;

        public frmStatusWindow(WebUpdater Updater)
        {
            this.updater = Updater;

            this.Text = Updater.MsgConfirmUpdateTitle;
            this.ClientSize = new System.Drawing.Size(400, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.lblStatus.SetBounds(10, 10, 380, 20);
            this.grpDownload.SetBounds(10, 35, 380, 65);
            this.grpDownload.Text = Updater.MsgDownloadPanelTitle;
            this.grpDownload.Visible = false;
            this.lblDownload.SetBounds(10, 18, 360, 18);
            this.prgDownload.SetBounds(10, 38, 360, 18);
            this.grpDownload.Controls.Add(this.lblDownload);
            this.grpDownload.Controls.Add(this.prgDownload);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.grpDownload);

            // Load runs before the window is visible and Shown runs after it. Either way the
            // version fetch is synchronous on the UI thread.
            this.Load += (sender, e) => { if (this.updater.RunOnLoad) this.RunUpdate(); };
            this.Shown += (sender, e) => { if (!this.updater.RunOnLoad) this.RunUpdate(); };
            // Closing mid-download cancels the running worker. A queue that is already stopped is
            // left alone.
            this.FormClosing += (sender, e) => { if (this.queue != null && this.queue.Status == EasyQueueStatus.Running) this.queue.Stop(); };
        }

        private void RunUpdate()
        {
            this.lblStatus.Text = this.updater.MsgSearch;
            // The label is painted now because GetCurrentVersion blocks the UI thread and it would
            // not update otherwise.
            this.lblStatus.Refresh();

            try
            {
                this.updateResult = this.updater.GetCurrentVersion();
            }
            catch (Exception ex)
            {
                // When there is no inner exception, only an empty line is added.
                MessageBox.Show(ex.Message + Environment.NewLine + ex.InnerException?.Message, this.updater.MsgConfirmUpdateTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }

            // There is nothing to do unless the server reports an update or ForceUpdate is set, so
            // the window closes silently.
            if (!this.updateResult.UpdateAvailable && !this.updater.ForceUpdate)
            {
                this.Close();
                return;
            }

            // The question is asked only when ShowUpdateMessage is set, and any answer other than
            // Yes cancels.
            if (this.updater.ShowUpdateMessage && MessageBox.Show(this.updateResult.UpdateMessage, this.updater.MsgConfirmUpdateTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                this.Close();
                return;
            }

            this.grpDownload.Visible = true;
            this.queue = new EasyQueue();
            // With one slot, files are downloaded one at a time in list order.
            this.queue.AvailableSlots = 1;
            this.queue.OnStatusChanged += this.Queue_OnStatusChanged;
            this.queue.OnTaskError += this.Queue_OnTaskError;
            this.queue.OnFinish += this.Queue_OnFinish;

            foreach (WebUpdateFile file in this.updateResult.UpdateFiles)
            {
                // download beside the target, so that an older file is replaced and not resumed into
                this.queue.AddTask(new WebDownloader(file.RemoteDownloadUrl, this.GetTargetPath(file) + ".part"));
            }

            // With no files, Start raises OnFinish at once, before this method returns.
            this.queue.Start();
        }

        private string GetTargetPath(WebUpdateFile UpdateFile)
        {
            // Path.Combine returns LocalFileName alone when it is an absolute path.
            return Path.Combine(this.updater.TargetFolder, UpdateFile.LocalFileName);
        }

        private void Queue_OnStatusChanged(object sender, EasyQueueEventArgs e)
        {
            string url = e.UserState as string;
            // The queue's first Working event for a slot has no UserState and is skipped, so only
            // WebDownloader progress updates the display.
            if (url == null) return;

            // This shows the text after the last '/'; for example, a/b/setup.exe gives setup.exe.
            this.lblDownload.Text = string.Format(this.updater.MsgDownload, url.Substring(url.LastIndexOf('/') + 1), e.ProgressPercentage);
            // The value is clamped because ProgressBar.Value throws outside its 0 to 100 range.
            this.prgDownload.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
        }

        private void Queue_OnTaskError(object sender, EasyQueueTaskEventArgs e)
        {
            // The queue is stopped first so that no further file starts and OnFinish never fires.
            // FormClosing then finds the queue already stopped.
            this.queue.Stop();
            MessageBox.Show(this.updateResult.FailedMessage + Environment.NewLine + e.Error.Message, this.updater.MsgConfirmUpdateTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.Close();
        }

        private void Queue_OnFinish(object sender, EventArgs e)
        {
            foreach (WebUpdateFile file in this.updateResult.UpdateFiles)
            {
                string target = this.GetTargetPath(file);
                // File.Move fails when the target exists, so the old file is removed first.
                // File.Delete does not throw for a missing file.
                File.Delete(target);
                File.Move(target + ".part", target);
            }

            // Programs are started only after every file is in place.
            foreach (WebUpdateFile file in this.updateResult.UpdateFiles)
            {
                if (file.StartAfterUpdate) Process.Start(this.GetTargetPath(file));
            }

            if (this.updateResult.SuccessMessage != "")
            {
                MessageBox.Show(this.updateResult.SuccessMessage, this.updater.MsgConfirmUpdateTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Raised last, after the files are moved and the programs started.
            this.updater.TriggerSuccess();
            this.Close();
        }
    }
}

/*
 * Tests WebDownloader, WebUpdater and EnterButtonForm against the local update server. Downloads
 * run as background workers through Helpers.Run, and each test checks the returned error and the
 * bytes on disk. The updater and Enter-key tests use forms, so they run on the shared window
 * thread.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelreTix.Controls.Helpers;
using SelreTix.Web.Downloader;
using SelreTix.Web.WebUpdater;
using Xunit;

namespace Tests
{
    public class SelreTixTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(10)]
        public void WebDownloaderDownloadsAndResumes(int BytesThere)
        {
            string served = Helpers.NewFolder(), target = Path.Combine(Helpers.NewFolder(), "data.bin");
            byte[] data = new byte[100000];
            // The fixed seed gives the same 100000 bytes on every run.
            new System.Random(1).NextBytes(data);
            File.WriteAllBytes(Path.Combine(served, "data.bin"), data);
            // The target starts with the first BytesThere bytes of the same data: zero means a
            // fresh download, and ten means an existing prefix the downloader has to finish.
            using (FileStream partial = File.Create(target)) partial.Write(data, 0, BytesThere);

            using (UpdateServer server = new UpdateServer(served, "1.0"))
            {
                // A null error means the worker completed without an exception.
                Assert.Null(Helpers.Run(new WebDownloader(server.Root + "/files/data.bin", target)));
            }

            Assert.Equal(data, File.ReadAllBytes(target));
        }

        [Fact]
        public void WebDownloaderStartsAnewWhenTheRangeIsIgnoredAndReleasesAFailedDownload()
        {
            string folder = Helpers.NewFolder(), target = Path.Combine(folder, "info.xml");
            // The file already holds "partial", but the answer is whole, so appending would
            // corrupt it. The target must end up equal to a fresh WebClient download.
            File.WriteAllText(target, "partial");
            using (UpdateServer server = new UpdateServer(Helpers.NewFolder(), "1.0"))
            {
                // the update XML is always answered whole (200), whatever the range
                string url = server.UpdateCheckUrl + "?Version=1.0";
                Assert.Null(Helpers.Run(new WebDownloader(url, target)));
                Assert.Equal(new System.Net.WebClient().DownloadData(url), File.ReadAllBytes(target));

                // a target that can't be written fails after the answer: its connection must be free again
                for (int i = 0; i < 3; i++) Assert.NotNull(Helpers.Run(new WebDownloader(url, folder)));
                Assert.Null(Helpers.Run(new WebDownloader(url, target)));
            }
        }

        [Fact]
        public void CheckUpdateDownloadsListedFilesOnlyWhenVersionDiffers()
        {
            Helpers.OnWindowThread(() =>
            {
                string served = Helpers.NewFolder(), target = Helpers.NewFolder();
                File.WriteAllText(Path.Combine(served, "tool.txt"), "new");
                File.WriteAllText(Path.Combine(served, "data.txt"), "data");
                File.WriteAllText(Path.Combine(target, "tool.txt"), "older content");
                int successes = 0;

                // a download that hangs closes its window and fails here instead of stopping the run
                Timer watchdog = new Timer { Interval = 30000, Enabled = true };
                // The list is copied first because closing a form removes it from
                // Application.OpenForms while it is being enumerated.
                watchdog.Tick += (sender, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close(); };
                using (watchdog)
                using (UpdateServer server = new UpdateServer(served, "2.0"))
                {
                    // the same server again and again in one process: a check must leave no connection open
                    foreach (string currentVersion in new[] { "2.0", "1.0", "1.0" })
                    {
                        // The server reports "2.0". The first pass with "2.0" must keep "older
                        // content", and both "1.0" passes must leave "new" in tool.txt.
                        WebUpdater updater = new WebUpdater(server.UpdateCheckUrl) { CurrentVersion = currentVersion, TargetFolder = target, ShowUpdateMessage = false };
                        updater.OnSuccess += (sender, e) => successes++;
                        updater.CheckUpdate();
                        Assert.Equal(currentVersion == "2.0" ? "older content" : "new", File.ReadAllText(Path.Combine(target, "tool.txt")));
                    }
                }

                // Two successes match the two "1.0" passes, so the "2.0" pass raised no OnSuccess.
                Assert.Equal(2, successes);
                // data.txt never existed in the target, so it had to be downloaded along with
                // tool.txt.
                Assert.Equal("data", File.ReadAllText(Path.Combine(target, "data.txt")));
            });
        }

        /// <summary>
        /// Makes the protected OnKeyDown callable, so the test can simulate key presses without
        /// real input.
        /// </summary>
        private class KeyTextBox : TextBox
        {
            public void Press(Keys Key) => this.OnKeyDown(new KeyEventArgs(Key));
        }

        [Fact]
        public void EnterInAddedTextBoxClicksButton()
        {
            Helpers.OnWindowThread(() =>
            {
                int clicks = 0;
                Form form = new Form();
                Button button = new Button();
                KeyTextBox text = new KeyTextBox();
                button.Click += (sender, e) => clicks++;
                form.Controls.Add(button);
                form.Controls.Add(text);
                // The text box is added to EnterButtonForm after it is already on the form.
                new EnterButtonForm(button).AddControl(text);
                form.Shown += (sender, e) =>
                {
                    // Pressing A first shows that an ordinary key does not click, so the single
                    // click counted must come from Enter.
                    text.Press(Keys.A);
                    text.Press(Keys.Enter);
                    form.Close();
                };

                form.ShowDialog();

                Assert.Equal(1, clicks);
            });
        }
    }
}

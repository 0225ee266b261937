/*
 * Runs a MainForm on the shared window thread against the local update server, which serves copies
 * of cKonto.exe and banks.txt from the test output folder. It starts with an empty program folder,
 * fills in an account number and bank code, and clicks the check button. It then expects
 * cKonto.exe to be in that folder, a version label, and a result with status and IBAN.
 */
using System;
using System.IO;
using System.Windows.Forms;
using cKontoExample;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        [Fact]
        public void FirstStartDownloadsCKontoThenChecksAccount()
        {
            Helpers.OnWindowThread(() =>
            {
                string served = Helpers.NewFolder(), programFolder = Helpers.NewFolder();
                foreach (string name in new[] { "cKonto.exe", "banks.txt" })
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(served, name));
                }

                string version = null, result = null;
                using (UpdateServer server = new UpdateServer(served, "1.0"))
                {
                    MainForm form = new MainForm(programFolder, server.UpdateCheckUrl, "demo");
                    // Controls.Find searches nested controls by name; the [0] index throws if the
                    // form has no control of that name.
                    form.Shown += (sender, e) =>
                    {
                        version = form.Controls.Find("lblVersion", true)[0].Text;
                        form.Controls.Find("txtAccountNumber", true)[0].Text = "1234567897";
                        form.Controls.Find("txtBankCode", true)[0].Text = "10020030";
                        ((Button)form.Controls.Find("btnCheckAccount", true)[0]).PerformClick();
                        result = form.Controls.Find("txtResult", true)[0].Text;
                        form.Close();
                    };

                    // ShowDialog blocks until the Shown handler closes the form, so version and
                    // result are set before the server is killed and the asserts run.
                    form.ShowDialog();
                }

                Assert.True(File.Exists(Path.Combine(programFolder, "cKonto.exe")));
                Assert.StartsWith("cKonto 1.0, data valid", version);
                Assert.Contains("Status: AccountNumberValid", result);
                Assert.Contains("IBAN: DE59100200301234567897", result);
            });
        }
    }
}

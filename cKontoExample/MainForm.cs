namespace cKontoExample
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using SelreTix.Controls.Helpers;
    using SelreTix.Web.WebUpdater;
    using TormeZo.cKontoNET;

    /// <summary>
    /// Main window: checks accounts and IBANs, generates IBANs and searches banks through cKontoNET,
    /// and keeps cKonto.exe in the program's folder current with the WebUpdater.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// One instance serves every action, so the licence key set in ShowLicense and the path set
        /// below hold for all later calls.
        /// </summary>
        private readonly cKontoNET ckonto = new cKontoNET();
        private readonly string programFolder;
        private readonly string updateCheckUrl;
        private readonly Label lblLicense = new Label { Left = 320, Top = 13, Width = 300 };
        private readonly Label lblVersion = new Label { Name = "lblVersion", Left = 10, Top = 43, Width = 480 };
        private readonly TextBox txtResult = new TextBox { Name = "txtResult", Left = 10, Top = 425, Width = 620, Height = 130, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private readonly ListBox lstResults = new ListBox { Left = 10, Top = 105, Width = 600, Height = 60 };
        private readonly NumericUpDown numMaxResults = new NumericUpDown { Left = 400, Top = 75, Width = 60, Maximum = 1000, Value = 10 };

        public MainForm(string ProgramFolder, string UpdateCheckUrl, string LicenseKey)
        {
            this.programFolder = ProgramFolder;
            this.updateCheckUrl = UpdateCheckUrl;
            // Set before any control is built, since setting the licence key text below already
            // calls into ckonto.
            this.ckonto.CKontoPath = Path.Combine(ProgramFolder, "cKonto.exe");

            this.Text = "cKontoNET example";
            this.ClientSize = new System.Drawing.Size(640, 565);
            this.Controls.Add(this.lblLicense);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.txtResult);

            TextBox txtLicenseKey = this.AddField(this, "Licence key", "txtLicenseKey", 10, 10, 200);
            // Attached before Text is set, so the key from the settings reaches cKontoNET and the
            // licence label at once. An empty or missing key leaves Text unchanged, raises no
            // TextChanged and sets no key.
            txtLicenseKey.TextChanged += (sender, e) => this.ShowLicense(txtLicenseKey.Text);
            txtLicenseKey.Text = LicenseKey;
            this.AddButton(this, "Update cKonto", "btnUpdate", 500, 38, () => this.RunUpdate(UpdateStatus.Manual));

            GroupBox grpAccount = this.AddGroup("Account", 70, 80);
            TextBox txtAccountNumber = this.AddField(grpAccount, "Account number", "txtAccountNumber", 10, 20, 150);
            TextBox txtBankCode = this.AddField(grpAccount, "Bank code", "txtBankCode", 10, 48, 150);
            Button btnCheckAccount = this.AddButton(grpAccount, "Check account", "btnCheckAccount", 300, 18, () => this.ShowResult(this.ckonto.VerifyAccount(txtAccountNumber.Text, txtBankCode.Text)));
            this.AddButton(grpAccount, "Generate IBAN", "btnGenerateIBAN", 300, 46, () =>
            {
                CKontoGenerateIBANResult result = this.ckonto.GenerateIBAN(txtAccountNumber.Text, txtBankCode.Text);
                this.ShowResult(result.Status, "IBAN", result.IBAN, "BIC", result.BIC);
            });
            this.AddEnterButton(btnCheckAccount, txtAccountNumber, txtBankCode);

            GroupBox grpIBAN = this.AddGroup("IBAN", 155, 80);
            TextBox txtIBAN = this.AddField(grpIBAN, "IBAN", "txtIBAN", 10, 20, 200);
            TextBox txtBIC = this.AddField(grpIBAN, "BIC", "txtBIC", 10, 48, 200);
            this.AddEnterButton(this.AddButton(grpIBAN, "Check IBAN", "btnCheckIBAN", 350, 18, () => this.ShowResult(this.ckonto.VerifyIBAN(txtIBAN.Text, txtBIC.Text))), txtIBAN, txtBIC);

            GroupBox grpSearch = this.AddGroup("Bank search", 240, 175);
            TextBox txtSearchName = this.AddField(grpSearch, "Name", "txtSearchName", 10, 20, 150);
            TextBox txtSearchBankCode = this.AddField(grpSearch, "Bank code", "txtSearchBankCode", 10, 48, 150);
            TextBox txtSearchZIP = this.AddField(grpSearch, "ZIP", "txtSearchZIP", 310, 20, 100);
            TextBox txtSearchLocation = this.AddField(grpSearch, "Location", "txtSearchLocation", 310, 48, 100);
            grpSearch.Controls.Add(new Label { Text = "Max results", Left = 310, Top = 78, Width = 90 });
            grpSearch.Controls.Add(this.numMaxResults);
            grpSearch.Controls.Add(this.lstResults);
            Button btnSearch = this.AddButton(grpSearch, "Search", "btnSearch", 100, 75, () =>
            {
                // Value runs from 0 to 1000, as Minimum keeps its default of 0.
                CKontoSearchResult result = this.ckonto.SearchBank(txtSearchName.Text, txtSearchBankCode.Text, txtSearchZIP.Text, txtSearchLocation.Text, (int)this.numMaxResults.Value);
                // Cleared only after SearchBank returns, so a search that throws leaves the
                // previous list in place.
                this.lstResults.Items.Clear();
                foreach (CKontoResult bank in result.SearchResults)
                {
                    this.lstResults.Items.Add(bank.BankCode + "  " + bank.BankName + ", " + bank.ZipCode + " " + bank.Location + ", " + bank.BIC);
                }

                this.ShowResult(result.Status, "Banks found", result.SearchResults.Count.ToString());
            });
            this.AddEnterButton(btnSearch, txtSearchName, txtSearchBankCode, txtSearchZIP, txtSearchLocation, this.numMaxResults);

            // cKonto.exe missing: download it without asking
            this.Shown += (sender, e) => this.Run(() =>
            {
                // Runs on Shown rather than in the constructor, so the window is already visible
                // when an update starts. Run turns any failure into a message box.
                if (this.ShowVersion().cKontoModuleMissing) this.RunUpdate(UpdateStatus.CKontoNotFound);
            });
        }

        private GroupBox AddGroup(string Text, int Top, int Height)
        {
            GroupBox group = new GroupBox { Text = Text, Left = 10, Top = Top, Width = 620, Height = Height };
            this.Controls.Add(group);
            return group;
        }

        private TextBox AddField(Control Parent, string Caption, string Name, int Left, int Top, int Width)
        {
            // Labels take a fixed 95 pixels and sit 3 pixels lower to line up with the box text.
            // The box starts right after the label: a field at Left 10 gets its label at 10 and
            // its box at 105.
            Parent.Controls.Add(new Label { Text = Caption, Left = Left, Top = Top + 3, Width = 95 });
            TextBox field = new TextBox { Name = Name, Left = Left + 95, Top = Top, Width = Width };
            Parent.Controls.Add(field);
            return field;
        }

        private Button AddButton(Control Parent, string Text, string Name, int Left, int Top, Action Click)
        {
            Button button = new Button { Text = Text, Name = Name, Left = Left, Top = Top, Width = 120 };
            // Every button goes through Run, so an exception from cKontoNET shows as an error box
            // instead of ending the program.
            button.Click += (sender, e) => this.Run(Click);
            Parent.Controls.Add(button);
            return button;
        }

        private void AddEnterButton(Button Button, params Control[] Fields)
        {
            EnterButtonForm enterButton = new EnterButtonForm(Button);
            foreach (Control field in Fields)
            {
                enterButton.AddControl(field);
            }
        }

        private void Run(Action Action)
        {
            try
            {
                Action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ShowLicense(string LicenseKey)
        {
            this.ckonto.SetLicenseKey(LicenseKey);
            DateTime? expires = this.ckonto.GetLicenseKeyExpireDate();
            // The demo test comes first, so a demo key never shows an expiry date. A key that is
            // not a demo key and has no expiry date shows as unknown.
            this.lblLicense.Text = this.ckonto.IsDemoKey(LicenseKey) ? "Demo key" : expires.HasValue ? "Expires " + expires.Value.ToShortDateString() : "Unknown key";
        }

        private CKontoVersionInfo ShowVersion()
        {
            CKontoVersionInfo version = this.ckonto.GetVersionInfo();
            this.lblVersion.Text = version.cKontoModuleMissing ? "cKonto.exe is missing" : "cKonto " + version.Version
                + (version.ValidFrom.HasValue ? ", data valid " + version.ValidFrom.Value.ToShortDateString() + " - " + version.ValidTo.Value.ToShortDateString() : "");
            return version;
        }

        private void ShowResult(CKontoResult Result)
        {
            // Bank code 0 becomes empty so that ShowResult leaves out its line.
            this.ShowResult(Result.Status, "Bank", Result.BankName, "Bank code", Result.BankCode == 0 ? "" : Result.BankCode.ToString(), "ZIP", Result.ZipCode,
                "Location", Result.Location, "Country", Result.Country, "Account number", Result.AccountNumber, "BIC", Result.BIC, "IBAN", Result.IBAN);
        }

        private void ShowResult(ExitCodes Status, params string[] CaptionsAndValues)
        {
            List<string> lines = new List<string> { "Status: " + Status };
            // CaptionsAndValues alternates caption and value and must have an even length. The
            // status line always comes first.
            for (int i = 0; i < CaptionsAndValues.Length; i += 2)
            {
                // Only an empty string is skipped; a null value still gives a line holding just
                // the caption.
                if (CaptionsAndValues[i + 1] != "") lines.Add(CaptionsAndValues[i] + ": " + CaptionsAndValues[i + 1]);
            }

            this.txtResult.Lines = lines.ToArray();
        }

        private void RunUpdate(UpdateStatus Status)
        {
            WebUpdater updater = new WebUpdater(this.updateCheckUrl);
            // Read fresh for each check, so the comparison uses whatever cKonto.exe is in place at
            // that moment.
            updater.CurrentVersion = this.ckonto.GetVersionInfo().Version;
            updater.TargetFolder = this.programFolder;
            // A startup with cKonto.exe missing forces the download without a message; only the
            // button shows the updater's message.
            updater.ForceUpdate = Status == UpdateStatus.CKontoNotFound;
            updater.ShowUpdateMessage = Status == UpdateStatus.Manual;
            updater.OnSuccess += (sender, e) =>
            {
                // After a successful update, the same path goes to cKontoNET again and the version
                // label is rebuilt to show the new file.
                this.ckonto.SetExecutablePath(this.ckonto.CKontoPath);
                this.ShowVersion();
            };
            updater.CheckUpdate();
        }
    }
}

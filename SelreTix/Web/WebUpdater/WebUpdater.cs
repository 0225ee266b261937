using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace SelreTix.Web.WebUpdater
{
    /// <summary>
    /// Fetches the update XML and hands the version check, confirmation and downloads to
    /// frmStatusWindow.
    /// </summary>
    public class WebUpdater
    {
        /// <summary>
        /// Gets or sets a value indicating if the update will be initialized on Form load.
        /// </summary>
        public bool RunOnLoad { get; set; } = true;
        /// <summary>
        /// Gets or sets a value indicating the current version.
        /// </summary>
        public string CurrentVersion { get; set; } = "";
        /// <summary>
        /// Gets or sets a value indicating in which folder the downloaded files will be stored.
        /// </summary>
        public string TargetFolder { get; set; } = "";
        /// <summary>
        /// Gets or sets a value indicating the displayed text during the download.
        /// "{0}" is the remote file name.
        /// "{1}" is the progress in percent (0-100).
        /// </summary>
        public string MsgDownload { get; set; } = "Lade: {0} ({1}%)";
        /// <summary>
        /// Shown while the version is being fetched.
        /// </summary>
        public string MsgSearch { get; set; } = "Suche aktuelle Versionsnummer...";
        /// <summary>
        /// Title of every message box and of the status window.
        /// </summary>
        public string MsgConfirmUpdateTitle { get; set; } = "Update";
        public string MsgDownloadPanelTitle { get; set; } = "Lade Updates...";
        /// <summary>
        /// Occurs when the update downloaded successfully.
        /// </summary>
        public event EventHandler OnSuccess;
        /// <summary>
        /// Raised by the status window after all files are moved into place and started.
        /// </summary>
        internal void TriggerSuccess()
        {
            if (this.OnSuccess != null) this.OnSuccess(this, EventArgs.Empty);
        }
        #region Property UpdateCheckUrl
        /// <summary>
        /// Gets or sets the URL to the Update definition XML file (without version number).
        /// </summary>
        public Uri UpdateCheckUrl
        {
            get
            {
                return this.updateCheckUrl;
            }
            set
            {
                this.updateCheckUrl = value;
            }
        }
        private Uri updateCheckUrl;
        #endregion Property UpdateCheckUrl
        #region Property ForceUpdate
        /// <summary>
        /// Gets or sets a value indicating if the update should be started when UpdateAvailable is false.
        /// </summary>
        public bool ForceUpdate
        {
            get
            {
                return this.forceUpdate;
            }
            set
            {
                this.forceUpdate = value;
            }
        }
        private bool forceUpdate;
        #endregion Property ForceUpdate

        #region Property AdditionalQuery
        /// <summary>
        /// Gets or sets a value indicating additional query ... &key=value&key2=value2
        /// </summary>
        public string AdditionalQuery { get; set; } = "";
        #endregion Property AdditionalQuery

        #region Property ShowUpdateMessage
        /// <summary>
        /// Gets or sets a value indicating if the update show a messagebox before updating
        /// </summary>
        public bool ShowUpdateMessage { get; set; } = true;

        #endregion Property ShowUpdateMessage

        public WebUpdater()
        {
        }
        public WebUpdater(string UpdateCheckUrl)
        {
            // The Uri constructor throws on a string that is not a valid absolute URI.
            this.updateCheckUrl = new Uri(UpdateCheckUrl);
        }
        public WebUpdater(Uri UpdateCheckUrl)
        {
            this.updateCheckUrl = UpdateCheckUrl;
        }
        /// <summary>
        /// Get the current (at run time) remote application version from server.
        /// </summary>
        /// <returns></returns>
        internal WebUpdateResult GetCurrentVersion()
        {
            WebClient wc = new WebClient();
            try
            {
                // ServicePointManager settings are process-wide and affect every later request in
                // the process. From here on only TLS 1.2 is allowed.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // This changes the property itself so the query is joined with '&', and the check
                // keeps repeated calls from adding more. An empty value becomes "&", which leaves
                // a trailing '&' in the URL.
                if (!this.AdditionalQuery.StartsWith("&")) { this.AdditionalQuery = "&" + this.AdditionalQuery; }
                // AdditionalQuery is part of the format string, so a '{' or '}' in it makes
                // string.Format throw. The result has the shape
                // <url>?Version=<CurrentVersion>&key=value.
                string UpdateUrl = string.Format("{0}?Version={1}" + this.AdditionalQuery, this.updateCheckUrl, this.CurrentVersion);
                Stream s = wc.OpenRead(UpdateUrl);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are skipped and no resolver is set, so no external documents are fetched
                // while reading.
                readerSettings.DtdProcessing = DtdProcessing.Ignore;
                readerSettings.XmlResolver = null;
                XPathDocument doc = new XPathDocument(XmlReader.Create(s, readerSettings));
                s.Close();
                XPathNavigator nav = doc.CreateNavigator();

                // Only direct children of UpdateInfo are read. Their names are compared
                // case-insensitively below, and unknown ones are ignored.
                XPathNodeIterator Items = nav.Select("//UpdateInfo/*");
                WebUpdateResult UpdateResult = new WebUpdateResult();

                while (Items.MoveNext())
                {
                    XPathNavigator Item = Items.Current;
                    switch (Item.Name.ToLower())
                    {
                        case "currentversion":
                            UpdateResult.CurrentVersion = Item.Value;
                            break;
                        case "updateavailable":
                            // bool.Parse accepts only true or false, in any case. Anything else
                            // throws and is wrapped below.
                            UpdateResult.UpdateAvailable = bool.Parse(Item.Value);
                            break;
                        case "updatemessage":
                            UpdateResult.UpdateMessage = FixMessage(Item.Value);
                            break;
                        case "successmessage":
                            UpdateResult.SuccessMessage = FixMessage(Item.Value);
                            break;
                        case "failedmessage":
                            UpdateResult.FailedMessage = FixMessage(Item.Value);
                            break;
                        case "updatefiles":
                            // "//File" starts at the document root, so every File element anywhere
                            // is selected, not only those under this node.
                            XPathNodeIterator Files = Item.Select("//File");
                            while (Files.MoveNext())
                            {
                                WebUpdateFile UpdateFile = new WebUpdateFile();
                                UpdateFile.RemoteDownloadUrl = Files.Current.GetAttribute("RemoteUrl", "");
                                UpdateFile.LocalFileName = Files.Current.GetAttribute("LocalName", "");
                                // A missing attribute yields an empty string, which TryParse
                                // rejects, so StartAfterUpdate keeps its default.
                                if(Files.Current.GetAttribute("StartAfterUpdate","") != null)
                                {
                                    bool bStartAfterUpdate = false;
                                    if(bool.TryParse(Files.Current.GetAttribute("StartAfterUpdate", ""), out bStartAfterUpdate))
                                    {
                                        UpdateFile.StartAfterUpdate = bStartAfterUpdate;
                                    }
                                }
                                UpdateResult.UpdateFiles.Add(UpdateFile);
                            }
                            break;
                    }

                }
                return UpdateResult;
            }
            catch (Exception exception)
            {
                // Every failure, parsing included, is wrapped here. The status window shows this
                // message together with the inner one.
                throw new Exception("A error occured while downloading the update XML file.", exception);
            }
        }

        private string FixMessage(string Value)
        {
            // The XML carries line breaks as the two characters backslash and n.
            Value = Value.Replace("\\n", Environment.NewLine);
            return Value;
        }
        #region function CheckUpdate()
        public void CheckUpdate()
        {
            // ShowDialog blocks until the window closes, and the whole update runs inside it.
            frmStatusWindow f = new frmStatusWindow(this);
            f.ShowDialog();
        }
        #endregion function CheckUpdate()
    }
}

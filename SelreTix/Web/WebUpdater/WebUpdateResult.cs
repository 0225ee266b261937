/*
 * Holds what the update check read from the server's XML: the version, whether an update is
 * available, the messages to show and the files to fetch. GetCurrentVersion fills it by matching
 * child element names without regard to case. Elements that are absent leave the defaults, which
 * are empty strings, false and an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace SelreTix.Web.WebUpdater
{
    internal class WebUpdateResult
    {
        /// <summary>
        /// Success message from XML.
        /// </summary>
        public string SuccessMessage { get; set; } = "";
        /// <summary>
        /// Filled by bool.Parse, so element text such as "yes" throws inside GetCurrentVersion and
        /// comes out as its wrapped exception.
        /// </summary>
        public bool UpdateAvailable
        {
            get
            {
                return this.updateAvailable;
            }
            set
            {
                this.updateAvailable = value;
            }
        }

        public string CurrentVersion
        {
            get
            {
                return this.currentVersion;
            }
            set
            {
                this.currentVersion = value;
            }
        }

        public string UpdateMessage
        {
            get
            {
                return this.updateMessage;
            }
            set
            {
                this.updateMessage = value;
            }
        }

        public string FailedMessage
        {
            get
            {
                return this.failedMessage;
            }
            set
            {
                this.failedMessage = value;
            }
        }

        public List<WebUpdateFile> UpdateFiles
        {
            get
            {
                return this.updateFiles;
            }
            set
            {
                this.updateFiles = value;
            }
        }

        private string failedMessage = "";
        /// <summary>
        /// Starts empty because GetCurrentVersion adds one entry for each File element to this list
        /// and never assigns a new one.
        /// </summary>
        private List<WebUpdateFile> updateFiles = new List<WebUpdateFile>();
        private string currentVersion = "";
        private string updateMessage = "";
        private bool updateAvailable;
    }
}

namespace SelreTix.Web.WebUpdater
{
    /// <summary>
    /// Describes one file of an update: the URL it is downloaded from, the local name it is saved
    /// under, and whether it is launched afterwards.
    /// </summary>
    internal class WebUpdateFile
    {
        /// <summary>
        /// Gets or sets the local file name
        /// </summary>
        public string LocalFileName { get; set; } = "";

        /// <summary>
        /// Gets or sets the remote Download URL.
        /// </summary>
        public string RemoteDownloadUrl { get; set; } = "";

        /// <summary>
        /// Gets or sets a value indicating if the downloaded file should be started after updating.
        /// </summary>
        public bool StartAfterUpdate
        {
            get
            {
                return this.startAfterUpdate;
            }
            set
            {
                this.startAfterUpdate = value;
            }
        }

        private bool startAfterUpdate;
    }
}

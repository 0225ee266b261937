/*
 * Downloads a URL to a file on a background thread, resuming from the file's current length when
 * the server honours a range request. OnDoWork validates both settings, requests the remaining
 * bytes, then appends to or recreates the file, reporting percent progress with the URL as user
 * state until the stream ends or cancellation is requested.
 */
namespace SelreTix.Web.Downloader
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;

    public class WebDownloader : BackgroundWorker
    {
        private object tag;

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private string downloadUrl = "";
        private string targetFilePath = "";

        public WebDownloader(string DownloadUrl, string TargetFilePath)
        {
            this.DownloadUrl = DownloadUrl;
            this.TargetFilePath = TargetFilePath;

            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        public string DownloadUrl
        {
            get { return downloadUrl; }
            set { downloadUrl = value; }
        }

        public string TargetFilePath
        {
            get { return targetFilePath; }
            set { targetFilePath = value; }
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Exceptions thrown here reach the RunWorkerCompleted handler through its Error
            // property.
            if (TargetFilePath == "")
            {
                throw new MissingFieldException("Target file is missing.");
            }

            if (DownloadUrl == "")
            {
                throw new MissingFieldException("Download url not set.");
            }

            int bytesReceivedPreviously = 0;

            if (System.IO.File.Exists(TargetFilePath))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(TargetFilePath);

                // The existing file length becomes the resume offset, e.g. a 5000-byte file asks
                // for bytes from 5000 onward.
                bytesReceivedPreviously = (int)fi.Length;
            }

            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(DownloadUrl);
            // With an offset of 0 the range starts at the first byte, which asks for the whole
            // file.
            req.AddRange(bytesReceivedPreviously);
            System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse();
            System.IO.Stream st = resp.GetResponseStream();
            // a server that ignores the range sends the whole file: start it anew
            if (resp.StatusCode != System.Net.HttpStatusCode.PartialContent) { bytesReceivedPreviously = 0; }
            // Append keeps the bytes already on disk, while Create truncates any existing file.
            System.IO.FileMode fm = (bytesReceivedPreviously > 0 ? System.IO.FileMode.Append : System.IO.FileMode.Create);
            System.IO.FileStream so = null;
            try
            {
                so = new System.IO.FileStream(TargetFilePath, fm);
                byte[] by = new byte[2048];

                while (true)
                {
                    // Cancellation is checked once per chunk, so it takes effect after at most one
                    // 2048-byte read.
                    if (CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    int dl = st.Read(by, 0, by.Length);
                    if (dl <= 0) { break; }

                    so.Write(by, 0, dl);

                    // Total size is previous bytes plus the response length, e.g. 5000 held and
                    // 15000 sent gives 10000/20000*100 = 50 once the file reaches 10000 bytes.
                    int progress = (int)((float)so.Length / (bytesReceivedPreviously + resp.ContentLength) * 100);
                    ReportProgress(progress, DownloadUrl);
                }
            }
            finally
            {
                // The finally block closes both streams and the response even when reading,
                // writing or cancelling ends the loop.
                st.Close();
                if (so != null) { so.Close(); }
                resp.Close();
            }

            e.Result = 1;
        }
    }
}

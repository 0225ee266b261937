/*
 * Groups the records of one SearchBank call under a single Status. The list starts empty and stays
 * empty when the tool returns only one line.
 */
namespace TormeZo.cKontoNET
{
    using System.Collections.Generic;

    public class CKontoSearchResult
    {
        private List<CKontoResult> searchResults = new List<CKontoResult>();
        private ExitCodes status;

        public ExitCodes Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public List<CKontoResult> SearchResults
        {
            get { return this.searchResults; }
            set { this.searchResults = value; }
        }
    }
}

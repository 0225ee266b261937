/*
 * Carries one bank or account record parsed from the tool's output. VerifyAccount, VerifyIBAN and
 * SearchBank each create one and set only the fields their key=value pairs supply, so unset
 * strings stay empty and BankCode stays 0. Status is set last, after every pair has been read.
 * SearchBank builds one of these per output line and collects them in CKontoSearchResult.
 */
namespace TormeZo.cKontoNET
{
    public class CKontoResult
    {
        private string bankName = "";
        private string accountNumber = "";
        /// <summary>
        /// Filled by int.Parse from the blz value, so any leading zeros in the tool's text are not
        /// kept.
        /// </summary>
        private int bankCode = 0;
        private string location = "";
        private string zipCode = "";
        private string country = "";
        private string bic = "";
        private string iban = "";

        private ExitCodes status;

        public ExitCodes Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public string BankName
        {
            get { return this.bankName; }
            set { this.bankName = value;}
        }

        public string AccountNumber
        {
            get { return this.accountNumber; }
            set { this.accountNumber = value; }
        }

        public int BankCode
        {
            get { return this.bankCode; }
            set { this.bankCode = value;}
        }

        public string ZipCode
        {
            get { return this.zipCode; }
            set { this.zipCode = value; }
        }

        public string Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        public string Country
        {
            get { return this.country; }
            set { this.country = value; }
        }

        public string BIC
        {
            get { return this.bic; }
            set { this.bic = value; }
        }

        public string IBAN
        {
            get { return this.iban; }
            set { this.iban = value; }
        }
    }
}

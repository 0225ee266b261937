/*
 * Holds the outcome of one IBAN generation run. GenerateIBAN fills IBAN, BIC and LicenseKey from
 * the tool's key=value reply and sets Status last, from the numeric code. The strings start empty,
 * not null.
 */
namespace TormeZo.cKontoNET
{
    public class CKontoGenerateIBANResult
    {
        private string licenseKey = "";
        private string iban = "";
        private string bic = "";

        private ExitCodes status;

        public ExitCodes Status
        {
            get { return this.status; }
            set { this.status = value; }
        }
        
        public string LicenseKey
        {
            get { return this.licenseKey; }
            set { this.licenseKey = value; }
        }

        public string IBAN
        {
            get { return this.iban; }
            set { this.iban = value; }
        }

        public string BIC
        {
            get { return this.bic; }
            set { this.bic = value; }
        }
    }
}

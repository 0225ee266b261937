/*
 * Wraps an external command-line tool. Each operation builds a double-quoted, &-separated
 * key=value argument string and runs the executable at CKontoPath through Execute, which returns
 * the tool's whole standard output. The output is then split on '&' and '=' and mapped into a
 * result object. The numeric code pair is translated into ExitCodes only after all pairs are read,
 * using a separate table per operation. VerifyAccount, VerifyIBAN and GenerateIBAN append the
 * stored license key, and only GetVersionInfo checks that the executable exists before running it.
 */
namespace TormeZo.cKontoNET
{
    using System.Diagnostics;
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// These are this library's own statuses, not the tool's raw codes. Each operation translates
    /// the tool's 0 to 9 code through its own switch, so the same raw number becomes a different
    /// member depending on the call.
    /// </summary>
    public enum ExitCodes
    {
        UnknownExitCode = 0, // Code was unknown or execution low level failure
        AccountNumberInvalid = 1, // Account number is invalid
        AccountNumberValid = 2, // Account number is valid
        SearchSuccessful = 3, // Search was successful
        SearchNoResults = 4, // Search returned no results
        SearchOutputLimitReached = 5, // Search result output limit was reached
        ErrorGeneralInputError = 6, // Could not process input correctly, for example parameters might be missing
        ErrorInvalidParameterFormat = 7, // Input parameters format incorrect
        ErrorNotAvailableInDemoMode = 8, // Error that function is not available in demo mode
        ErrorBankCodeNotFound = 9, // Error that no bank could be found for this bank code
        ErrorNoVerifyMethodOrSpecialAccount = 10, // Error that no verify method exists for this account, or is a known special account
        ErrorWrongIBANFormat = 11, // The given IBAN had a wrong format
        ErrorWrongInputZIP = 12, // Error with input parameter ZIP (format)
        ErrorWrongInputLocation = 13, // Error with input parameter location (format, length)
        ErrorWrongInputBankName = 14, // Error with input parameter bank name
        ErrorWrongInputBankCode = 15, // Error with input parameter bank code
        ErrorWrongInputAccountNumber = 16, // Error with input parameter account number
        ErrorWrongInputSearchLimit = 17, // Error with input parameter search limit
        ErrorWrongInputParameters = 18, // Error that some required parameter is missing or empty
        ErrorWrongInputFormat = 19, // Error that there are no & seperated parameters in the parameter string
        ErrorWrongInputBIC = 20, // Error with input parameter BIC (format, length)
        ErrorBICNotFound = 21, // Error that BIC could not be found or parsed
        IBANValidBICWrongOrUntestable = 22, // IBAN given is valid but BIC given is wrong (or IBAN is an untestable SEPA account)
        ErrorWrongCountryCode = 23, // Error with country code
        IBANWrong = 24, // IBAN Check: IBAN checked is not correct
        IBANGenerationSuccessfull = 25, // IBAN generation was successful
        IBANNotClearManualProcessingRecommended = 26, // IBAN generation was not successful. Manual processing recommended
    }

    /// <summary>
    /// The license key and executable path are mutable instance state that every later request
    /// reads, so changing either one affects all calls that follow.
    /// </summary>
    public class cKontoNET
    {
        /// <summary>
        /// Sent as the key parameter by three operations; the demo check and the expiry date are
        /// also derived from it.
        /// </summary>
        private string licenseKey = "";
        /// <summary>
        /// Empty until it is set. Execute uses it as given, so an empty or wrong path only shows up
        /// as the wrapped start failure.
        /// </summary>
        private string cKontoPath = "";

        public string LicenseKey
        {
            get { return this.licenseKey; }
            set { this.licenseKey = value; }
        }

        /// <summary>
        /// Unlike SetExecutablePath, this setter stores the path without checking that the file
        /// exists.
        /// </summary>
        public string CKontoPath
        {
            get { return this.cKontoPath; }
            set { this.cKontoPath = value; }
        }

        public cKontoNET()
        {

        }

        public cKontoNET(string LicenseKey)
        {
            this.licenseKey = LicenseKey;
        }

        /// <summary>
        /// Lowercases before comparing, so "Demo" and "DEMO" also count as demo keys. It checks the
        /// argument passed in, not the stored key.
        /// </summary>
        public bool IsDemoKey(string LicenseKey)
        {
            return LicenseKey.ToLower() == "demo";
        }

        /// <summary>
        /// Reads the expiry from the key text itself. For a non-demo key that contains a colon and
        /// is longer than six characters, the first six characters are parsed as yyMMdd in the
        /// invariant culture, and the result is that day plus one year. Demo keys, keys without a
        /// colon, keys of six characters or fewer, and prefixes that do not parse as a date all
        /// give null.
        /// </summary>
        public DateTime? GetLicenseKeyExpireDate()
        {
            if(this.IsDemoKey(this.licenseKey))
            {
                // Is demo key
                return null;
            }
            else if (this.licenseKey.Contains(":") && this.licenseKey.Length > 6)
            {
                DateTime dt;
                try
                {
                    dt = DateTime.ParseExact(this.licenseKey.Substring(0, 6), "yyMMdd", CultureInfo.InvariantCulture);
                    // AddYears keeps the month and day one year later; a 29 February prefix
                    // becomes 28 February when the next year is not a leap year.
                    return dt.AddYears(1);
                }
                catch
                {
                    // Catches the format error from ParseExact, so a prefix that is not a valid
                    // date yields null instead of an exception.
                    return null;
                }
            }
            else
            {
                return null;
            }           
        }

        /// <summary>
        /// Removes every double quote and backslash, so a value cannot close the double-quoted
        /// parameter block that callers wrap around it. Null is passed straight through, and
        /// String.Format or concatenation then treats it as empty text.
        /// </summary>
        private static string StripArgumentQuotes(string value)
        {
            if (value == null)
            {
                return null;
            }

            return value.Replace("\"", "").Replace("\\", "");
        }

        /// <summary>
        /// Starts the tool with the given arguments, without a shell and without a window, and
        /// returns everything it writes to standard output. Any failure while starting or reading
        /// is rethrown as one exception, with the original kept as the inner exception. The process
        /// exit code is not read; every status comes from the returned text.
        /// </summary>
        private string Execute(string ArgumentString)
        {
            string output = "";

            try
            {
                // Start the cKonto tool
                Process p = new Process();
                p.StartInfo.FileName = this.cKontoPath;
                p.StartInfo.Arguments = ArgumentString;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();

                // ReadToEnd returns only once the tool closes its output, so the call waits until
                // the tool has finished writing.
                output = p.StandardOutput.ReadToEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to start cKonto.exe!", ex);
            }

            return output;
        }

        /// <summary>
        /// Same effect as the LicenseKey setter; the key's format is not checked.
        /// </summary>
        public void SetLicenseKey(string LicenseKey)
        {
            this.licenseKey = LicenseKey;
        }

        /// <summary>
        /// Throws for an empty path or a path with no file before anything is stored, so a failed
        /// call keeps the previous path.
        /// </summary>
        public void SetExecutablePath(string Path)
        {
            if (Path == "" || File.Exists(Path) == false)
            {
                throw new Exception("cKonto.exe was not found!");
            }
            else
            {
                this.cKontoPath = Path;
            }
        }

        /// <summary>
        /// Only GetVersionInfo uses this check; the other operations call Execute directly.
        /// </summary>
        private bool doesCKontoExist()
        {
            return (this.cKontoPath != "" && File.Exists(this.cKontoPath));
        }

        /// <summary>
        /// Removes spaces and checks lengths, then sends knr, blz and key with -allinfo. It reads
        /// name, blz, zip, location, code, bic and ibn from the reply. If the reply has no code
        /// pair, exitCode stays -1 and the status becomes UnknownExitCode.
        /// </summary>
        public CKontoResult VerifyAccount(string AccountNumber, string BankCode)
        {
            // Remove spaces
            AccountNumber = AccountNumber.Replace(" ", "");
            BankCode = BankCode.Replace(" ", "");

            // Check input
            if (BankCode.Length != 8)
            {
                // The check counts characters, not digits: "1234 5678" passes after space removal,
                // and so does "1234567X", which is then left to the tool.
                throw new Exception("The given bank code has to be 8 numbers long.");
            }

            // Accepts up to 10 characters and throws at 11 or more. An empty account number is not
            // rejected here.
            if (AccountNumber.Length > 10)
            {
                throw new Exception("The given account number should be smaller than 10 digits.");
            }

            // No command word comes before -allinfo, unlike the sepa, iban and search requests.
            // With account 123 and key demo, the argument looks like -allinfo
            // "knr=123&blz=12345678&key=demo".
            string arguments = String.Format(" -allinfo \"knr={0}&blz={1}&key={2}\"", StripArgumentQuotes(AccountNumber), StripArgumentQuotes(BankCode), StripArgumentQuotes(this.licenseKey));
            string output = Execute(arguments);

            // Parse the output
            CKontoResult singleResult = new CKontoResult();
            int exitCode = -1;

            // Each &-separated piece is split on '=', and only the text between the first and
            // second '=' becomes the value.
            foreach (string keyPairString in output.Split('&'))
            {
                string[] keyPair = keyPairString.Split('=');
                // Keys are lowercased so that NAME and name match, while values keep their case.
                // Keys not listed in the switch are ignored.
                string key = keyPair[0].ToLower();
                string value = keyPair[1];

                try
                {
                    switch (key)
                    {
                        case "name":
                            singleResult.BankName = value;
                            break;
                        case "blz":
                            // int.Parse rejects non-numeric or out-of-range text. The catch below
                            // rewraps that as a parsing error, which aborts the whole call.
                            singleResult.BankCode = int.Parse(value);
                            break;
                        case "zip":
                            singleResult.ZipCode = value;
                            break;
                        case "location":
                            singleResult.Location = value;
                            break;
                        case "code":
                            exitCode = int.Parse(value);
                            break;
                        case "bic":
                            singleResult.BIC = value;
                            break;
                        case "ibn":
                            singleResult.IBAN = value;
                            break;

                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing of a result failed.", ex);
                }
            }

            // Runs after the loop, so if several code pairs appear, the last one decides the
            // status. The tool's codes 0 and 1 mean invalid and valid here.
            switch (exitCode)
            {
                case 0:
                    singleResult.Status = ExitCodes.AccountNumberInvalid;
                    break;
                case 1:
                    singleResult.Status = ExitCodes.AccountNumberValid;
                    break;
                case 2:
                    singleResult.Status = ExitCodes.ErrorWrongInputBankCode;
                    break;
                case 3:
                    singleResult.Status = ExitCodes.ErrorWrongInputAccountNumber;
                    break;
                case 4:
                    singleResult.Status = ExitCodes.ErrorWrongIBANFormat;
                    break;
                case 5:
                    singleResult.Status = ExitCodes.ErrorGeneralInputError;
                    break;
                case 6:
                    singleResult.Status = ExitCodes.ErrorInvalidParameterFormat;
                    break;
                case 7:
                    singleResult.Status = ExitCodes.ErrorBankCodeNotFound;
                    break;
                case 8:
                    singleResult.Status = ExitCodes.ErrorNotAvailableInDemoMode;
                    break;
                case 9:
                    singleResult.Status = ExitCodes.ErrorNoVerifyMethodOrSpecialAccount;
                    break;
                default:
                    singleResult.Status = ExitCodes.UnknownExitCode;
                    break;
            }

            return singleResult;
        }

        /// <summary>
        /// Delegates with an empty BIC, which for a DE IBAN selects the request without sepa.
        /// </summary>
        public CKontoResult VerifyIBAN(string IBAN)
        {
            return VerifyIBAN(IBAN, "");
        }

        /// <summary>
        /// Chooses the request shape from the IBAN's country prefix and the BIC. It reads name,
        /// knr, blz, zip, location, country, code and bic from the reply; the ibn value is not
        /// copied into the result.
        /// </summary>
        public CKontoResult VerifyIBAN(string IBAN, string BIC)
        {
            // Remove spaces
            IBAN = IBAN.Trim().Replace(" ", "");
            BIC = BIC.Trim().Replace(" ", "");

            string arguments = "";
            // The DE prefix is matched in any case. For example, "DE..." with no BIC builds '
            // -allinfo "ibn=DE...&key=K"', while "AT..." with no BIC builds 'sepa -allinfo
            // "ibn=AT...&key=K"'. A given BIC always selects sepa.
            if (IBAN.ToUpper().StartsWith("DE") && BIC == "")
            {
                // No BIC given and its a German IBAN - BIC not required
                arguments = " -allinfo \"ibn={0}";
            }
            else
            {
                arguments = "sepa -allinfo \"ibn={0}";
            }

            if (BIC != "")
            {
                arguments += "&bic={1}";
            }
            // Placeholder {1} exists only when a BIC was given. String.Format ignores unused
            // arguments, so the same call works for both shapes.
            arguments += "&key={2}\"";

            arguments = String.Format(arguments, StripArgumentQuotes(IBAN), StripArgumentQuotes(BIC), StripArgumentQuotes(this.licenseKey));

            string output = Execute(arguments);

            // Parse the output
            CKontoResult singleResult = new CKontoResult();
            int exitCode = -1;

            foreach (string keyPairString in output.Split('&'))
            {
                string[] keyPair = keyPairString.Split('=');
                string key = keyPair[0].ToLower();
                string value = keyPair[1];

                try
                {
                    switch (key)
                    {
                        case "name":
                            singleResult.BankName = value;
                            break;
                        case "knr":
                            singleResult.AccountNumber = value;
                            break;
                        case "blz":
                            singleResult.BankCode = int.Parse(value);
                            break;
                        case "zip":
                            singleResult.ZipCode = value;
                            break;
                        case "location":
                            singleResult.Location = value;
                            break;
                        case "country":
                            singleResult.Country = value;
                            break;
                        case "code":
                            exitCode = int.Parse(value);
                            break;
                        case "bic":
                            singleResult.BIC = value;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing of a result failed.", ex);
                }
            }

            // This is the IBAN table: codes 3 and 4 both map to ErrorWrongIBANFormat, and 9 means
            // the IBAN is valid but the BIC is wrong or cannot be tested.
            switch (exitCode)
            {
                case 0:
                    singleResult.Status = ExitCodes.AccountNumberInvalid;
                    break;
                case 1:
                    singleResult.Status = ExitCodes.AccountNumberValid;
                    break;
                case 2:
                    singleResult.Status = ExitCodes.ErrorWrongInputBIC;
                    break;
                case 3:
                    singleResult.Status = ExitCodes.ErrorWrongIBANFormat;
                    break;
                case 4:
                    singleResult.Status = ExitCodes.ErrorWrongIBANFormat;
                    break;
                case 5:
                    singleResult.Status = ExitCodes.ErrorGeneralInputError;
                    break;
                case 6:
                    singleResult.Status = ExitCodes.ErrorInvalidParameterFormat;
                    break;
                case 7:
                    singleResult.Status = ExitCodes.ErrorBICNotFound;
                    break;
                case 8:
                    singleResult.Status = ExitCodes.ErrorNotAvailableInDemoMode;
                    break;
                case 9:
                    singleResult.Status = ExitCodes.IBANValidBICWrongOrUntestable;
                    break;
                default:
                    singleResult.Status = ExitCodes.UnknownExitCode;
                    break;
            }

            return singleResult;
        }

        /// <summary>
        /// Defaults the country code to DE.
        /// </summary>
        public CKontoGenerateIBANResult GenerateIBAN(string AccountNumber, string BankCode)
        {
            return GenerateIBAN(AccountNumber, BankCode, "DE");
        }

        /// <summary>
        /// Always uses the iban command with knr, blz, ccd and key, and makes no length checks,
        /// unlike VerifyAccount. It reads code, key, ibn and bic from the reply. In its table, code
        /// 1 is success, 0 is a wrong IBAN and 9 recommends manual processing.
        /// </summary>
        public CKontoGenerateIBANResult GenerateIBAN(string AccountNumber, string BankCode, string CountryCode)
        {
            // Remove spaces
            AccountNumber = AccountNumber.Trim().Replace(" ", "");
            BankCode = BankCode.Trim().Replace(" ", "");
            CountryCode = CountryCode.Trim().Replace(" ", "");

            string arguments = "iban -allinfo \"knr={0}&blz={1}&ccd={2}&key={3}\"";
            arguments = String.Format(arguments, StripArgumentQuotes(AccountNumber), StripArgumentQuotes(BankCode), StripArgumentQuotes(CountryCode), StripArgumentQuotes(this.licenseKey));
            string output = Execute(arguments);

            // Parse the output
            CKontoGenerateIBANResult singleResult = new CKontoGenerateIBANResult();
            int exitCode = -1;

            foreach (string keyPairString in output.Split('&'))
            {
                string[] keyPair = keyPairString.Split('=');
                string key = keyPair[0].ToLower();
                string value = keyPair[1];

                try
                {
                    switch (key)
                    {
                        case "code":
                            exitCode = int.Parse(value);
                            break;
                        case "key":
                            // Stores the key the tool sends back, which is separate from this
                            // instance's stored key.
                            singleResult.LicenseKey = value;
                            break;
                        case "ibn":
                            singleResult.IBAN = value;
                            break;
                        case "bic":
                            singleResult.BIC = value;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing of a result failed.", ex);
                }
            }

            switch (exitCode)
            {
                case 0:
                    singleResult.Status = ExitCodes.IBANWrong;
                    break;
                case 1:
                    singleResult.Status = ExitCodes.IBANGenerationSuccessfull;
                    break;
                case 2:
                    singleResult.Status = ExitCodes.ErrorWrongInputBankCode;
                    break;
                case 3:
                    singleResult.Status = ExitCodes.ErrorWrongInputAccountNumber;
                    break;
                case 4:
                    singleResult.Status = ExitCodes.ErrorWrongCountryCode;
                    break;
                case 5:
                    singleResult.Status = ExitCodes.ErrorGeneralInputError;
                    break;
                case 6:
                    singleResult.Status = ExitCodes.ErrorInvalidParameterFormat;
                    break;
                case 7:
                    singleResult.Status = ExitCodes.ErrorBankCodeNotFound;
                    break;
                case 8:
                    singleResult.Status = ExitCodes.ErrorNotAvailableInDemoMode;
                    break;
                case 9:
                    singleResult.Status = ExitCodes.IBANNotClearManualProcessingRecommended;
                    break;
                default:
                    singleResult.Status = ExitCodes.UnknownExitCode;
                    break;
            }

            return singleResult;
        }


        /// <summary>
        /// Builds a search from the non-empty criteria, runs the search command, and turns every
        /// output line except the last into a CKontoResult. Only BankCode and ZIP have spaces
        /// removed; name and location are sent as given after quote stripping. No license key is
        /// sent.
        /// </summary>
        public CKontoSearchResult SearchBank(string BankName, string BankCode, string ZIP, string BankLocation, int MaxResults)
        {
            CKontoSearchResult SearchResult = new CKontoSearchResult();
            int exitCode = -1;

            // Remove spaces
            BankCode = BankCode.Replace(" ", "");
            ZIP = ZIP.Replace(" ", "");

            // Build the argument string
            string arguments = "";

            // Each criterion that is present is appended with a trailing '&'. For example,
            // BankName "X", ZIP "10 115" and MaxResults 5 give nam=X&zip=10115&max=5& before
            // trimming.
            if (BankName != "")
            {
                arguments += "nam=" + StripArgumentQuotes(BankName) + "&";
            }

            if (BankCode != "")
            {
                arguments += "blz=" + StripArgumentQuotes(BankCode) + "&";
            }

            if (ZIP != "")
            {
                arguments += "zip=" + StripArgumentQuotes(ZIP) + "&";
            }

            if (BankLocation != "")
            {
                arguments += "loc=" + StripArgumentQuotes(BankLocation) + "&";
            }

            // A MaxResults of 0 or less leaves the limit out of the request.
            if (MaxResults > 0)
            {
                arguments += "max=" + MaxResults.ToString() + "&";
            }

            // Search
            arguments = arguments.Trim('&');
            string output = Execute("search -allinfo \"" + arguments + "\"");
            
            // Remove linefeeds
            output = output.Replace("\r", "").TrimEnd('\n');

            // separate result block lines
            int linecounter = 1;

            // single result object
            foreach (string line in output.Split('\n'))
            {
                CKontoResult singleResult = new CKontoResult();

                // single result values
                foreach (string keyPairString in line.Split('&'))
                {
                    string[] keyPair = keyPairString.Split('=');
                    string key = keyPair[0].ToLower();
                    string value = keyPair[1];

                    try
                    {
                        switch (key)
                        {
                            case "name":
                                singleResult.BankName = value;
                                break;
                            case "blz":
                                singleResult.BankCode = int.Parse(value);
                                break;
                            case "zip":
                                singleResult.ZipCode = value;
                                break;
                            case "location":
                                singleResult.Location = value;
                                break;
                            case "code":
                                // exitCode is shared across all lines, so the last code pair
                                // anywhere in the output sets the status.
                                exitCode = int.Parse(value);
                                break;
                            case "bic":
                                singleResult.BIC = value;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Parsing of a result failed.", ex);
                    }
                    
                }

                // Skip the last line
                if (linecounter != output.Split('\n').Length)
                {
                    SearchResult.SearchResults.Add(singleResult);
                    linecounter++;
                }
            }

            // Search uses its own table: 0 means no results, 1 means success and 9 means the
            // output limit was reached; the other values are input errors.
            switch (exitCode)
            {
                case 0:
                    SearchResult.Status = ExitCodes.SearchNoResults;
                    break;
                case 1:
                    SearchResult.Status = ExitCodes.SearchSuccessful;
                    break;
                case 2:
                    SearchResult.Status = ExitCodes.ErrorWrongInputZIP;
                    break;
                case 3:
                    SearchResult.Status = ExitCodes.ErrorWrongInputLocation;
                    break;
                case 4:
                    SearchResult.Status = ExitCodes.ErrorWrongInputBankName;
                    break;
                case 5:
                    SearchResult.Status = ExitCodes.ErrorWrongInputParameters;
                    break;
                case 6:
                    SearchResult.Status = ExitCodes.ErrorWrongInputFormat;
                    break;
                case 7:
                    SearchResult.Status = ExitCodes.ErrorWrongInputSearchLimit;
                    break;
                case 8:
                    SearchResult.Status = ExitCodes.ErrorWrongInputBankCode;
                    break;
                case 9:
                    SearchResult.Status = ExitCodes.SearchOutputLimitReached;
                    break;
                default:
                    SearchResult.Status = ExitCodes.UnknownExitCode;
                    break;
            }

            return SearchResult;
        }

        /// <summary>
        /// Runs the tool with -v only if the executable file exists. Otherwise it marks the module
        /// as missing, with Version "-" and no dates. An output of exactly "code=6" returns Version
        /// "n/a" with no dates. Any other output is split on commas and scanned for a version
        /// element and a validity element.
        /// </summary>
        public CKontoVersionInfo GetVersionInfo()
        {
            CKontoVersionInfo cvinfo = new CKontoVersionInfo();
            cvinfo.cKontoModuleMissing = false;

            if (this.doesCKontoExist())
            {
                string output = Execute("-v");

                // Check if demo key
                if (output == "code=6")
                {
                    cvinfo.Version = "n/a";
                    return cvinfo;
                }

                var elems = output.Split(',');
                string validStr = "";
                foreach (string elem in elems)
                {
                    // The version element is matched without trimming, so it must start the output
                    // or follow a comma directly. The validity element is trimmed first, so a
                    // space after the comma is allowed.
                    if (elem.StartsWith("cKonto "))
                    {
                        // Version 
                        cvinfo.Version = elem.Replace("cKonto ", "");
                    }
                    else if (elem.Trim().StartsWith("valid "))
                    {
                        // Valid from to
                        validStr = elem.Trim().Replace("valid ", "");
                    }
                }

                

                // Expects "MM/dd/yy - MM/dd/yy" after the "valid " prefix, with each side trimmed
                // and parsed in the invariant culture. ParseExact throws if a side does not match,
                // and nothing here catches that. Without a '-', both dates stay null.
                if(validStr.Contains("-"))
                {
                    var dates = validStr.Split('-');
                    var format = "MM/dd/yy";
                    cvinfo.ValidFrom = DateTime.ParseExact(dates[0].Trim(), format, CultureInfo.InvariantCulture);
                    cvinfo.ValidTo = DateTime.ParseExact(dates[1].Trim(), format, CultureInfo.InvariantCulture);
                }

                
            }
            else
            {
                cvinfo.cKontoModuleMissing = true;
                cvinfo.Version = "-";
            }

            return cvinfo;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using TormeZo.cKontoNET;
using Xunit;

namespace Tests
{
    public class CKontoTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so SetLicenseKey in one test doesn't carry
        /// over into the others.
        /// </summary>
        private readonly cKontoNET ckonto = new cKontoNET("demo");

        public CKontoTests()
        {
            // The executable sits next to the test assembly. Instances made without this call are
            // used below to show what happens when the module can't be found.
            this.ckonto.SetExecutablePath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cKonto.exe"));
        }

        [Fact]
        public void VerifyAccountValidAndInvalid()
        {
            // Spaces inside the account number and bank code are accepted. The bank code comes
            // back as an int.
            CKontoResult valid = this.ckonto.VerifyAccount("123 456 789 7", "100 200 30");
            Assert.Equal(ExitCodes.AccountNumberValid, valid.Status);
            Assert.Equal("Musterbank Berlin", valid.BankName);
            Assert.Equal(10020030, valid.BankCode);
            Assert.Equal("DE59100200301234567897", valid.IBAN);

            // This number differs from the valid one only in its last digit. It gets a status
            // instead of an exception.
            Assert.Equal(ExitCodes.AccountNumberInvalid, this.ckonto.VerifyAccount("1234567890", "10020030").Status);
            Assert.Equal(ExitCodes.ErrorBankCodeNotFound, this.ckonto.VerifyAccount("1234567897", "99999999").Status);
            // This bank code exists but gives a different status from an unknown code.
            Assert.Equal(ExitCodes.ErrorNoVerifyMethodOrSpecialAccount, this.ckonto.VerifyAccount("1234567897", "50010060").Status);
        }

        [Fact]
        public void VerifyIBANGermanWithoutBICAndSEPAWithWrongBIC()
        {
            // A spaced IBAN is accepted. Without a BIC passed in, the result still carries the
            // bank's BIC.
            CKontoResult german = this.ckonto.VerifyIBAN("DE59 1002 0030 1234 5678 97");
            Assert.Equal(ExitCodes.AccountNumberValid, german.Status);
            Assert.Equal("1234567897", german.AccountNumber);
            Assert.Equal("DE", german.Country);
            Assert.Equal("MUSTDEB1XXX", german.BIC);

            Assert.Equal(ExitCodes.IBANValidBICWrongOrUntestable, this.ckonto.VerifyIBAN("DE59100200301234567897", "MUSTDEH1XXX").Status);
            // An 8-character BIC is accepted where the bank's is 11 characters ending in XXX. A
            // 4-character one is an input error.
            Assert.Equal(ExitCodes.AccountNumberValid, this.ckonto.VerifyIBAN("DE59100200301234567897", "MUSTDEB1").Status);
            // Changing only the two check digits (59 to 58) gives Invalid, not a format error.
            Assert.Equal(ExitCodes.AccountNumberInvalid, this.ckonto.VerifyIBAN("DE58100200301234567897").Status);
            Assert.Equal(ExitCodes.ErrorWrongIBANFormat, this.ckonto.VerifyIBAN("DE5910020030").Status);
            Assert.Equal(ExitCodes.ErrorWrongInputBIC, this.ckonto.VerifyIBAN("DE59100200301234567897", "MUST").Status);
        }

        [Fact]
        public void GenerateIBAN()
        {
            CKontoGenerateIBANResult result = this.ckonto.GenerateIBAN("1234567897", "10020030");
            Assert.Equal(ExitCodes.IBANGenerationSuccessfull, result.Status);
            Assert.Equal("DE59100200301234567897", result.IBAN);
            Assert.Equal("MUSTDEB1XXX", result.BIC);
            // The result echoes the license key the call ran with.
            Assert.Equal("demo", result.LicenseKey);

            Assert.Equal(ExitCodes.IBANWrong, this.ckonto.GenerateIBAN("1234567890", "10020030").Status);
            // Passing "AT" as the country gives ErrorWrongCountryCode.
            Assert.Equal(ExitCodes.ErrorWrongCountryCode, this.ckonto.GenerateIBAN("1234567897", "10020030", "AT").Status);
        }

        [Fact]
        public void SearchBankWithResultsAndLimitReached()
        {
            // A limit of 0 doesn't report SearchOutputLimitReached. Single() fails the test if
            // more than one bank matches.
            CKontoSearchResult found = this.ckonto.SearchBank("", "", "", "muench", 0);
            Assert.Equal(ExitCodes.SearchSuccessful, found.Status);
            Assert.Equal("MUSTDEM1XXX", found.SearchResults.Single().BIC);

            // With more matches than the limit of 2, the first two are returned in this order and
            // the status reports the limit instead of success.
            CKontoSearchResult limited = this.ckonto.SearchBank("Musterbank", "", "", "", 2);
            Assert.Equal(ExitCodes.SearchOutputLimitReached, limited.Status);
            Assert.Equal(new[] { 10020030, 20030040 }, limited.SearchResults.Select(r => r.BankCode));

            Assert.Equal(ExitCodes.SearchNoResults, this.ckonto.SearchBank("", "", "99", "", 0).Status);
            // All search fields empty is an input error, not an empty search.
            Assert.Equal(ExitCodes.ErrorWrongInputParameters, this.ckonto.SearchBank("", "", "", "", 0).Status);
            Assert.Equal(ExitCodes.ErrorWrongInputZIP, this.ckonto.SearchBank("", "", "ABC", "", 0).Status);
        }

        [Fact]
        public void VersionInfoAndMissingModule()
        {
            CKontoVersionInfo info = this.ckonto.GetVersionInfo();
            Assert.False(info.cKontoModuleMissing);
            Assert.Equal("1.0", info.Version);
            Assert.Equal(new DateTime(2026, 12, 1), info.ValidFrom);
            Assert.Equal(new DateTime(2027, 3, 31), info.ValidTo);

            // Without SetExecutablePath this reports the module missing instead of throwing, with
            // "-" as version.
            CKontoVersionInfo missing = new cKontoNET("demo").GetVersionInfo();
            Assert.True(missing.cKontoModuleMissing);
            Assert.Equal("-", missing.Version);
        }

        [Fact]
        public void NonDemoKeyIsRefused()
        {
            // Once this key is set, calls return ErrorNotAvailableInDemoMode as a status; they
            // don't throw.
            this.ckonto.SetLicenseKey("261201:ABCDEF");

            Assert.Equal(ExitCodes.ErrorNotAvailableInDemoMode, this.ckonto.VerifyAccount("1234567897", "10020030").Status);
            Assert.Equal(ExitCodes.ErrorNotAvailableInDemoMode, this.ckonto.GenerateIBAN("1234567897", "10020030").Status);
        }

        [Fact]
        public void LicenseKeyExpireDateAndDemoKey()
        {
            // "DEMO" in capitals also counts as the demo key.
            Assert.True(this.ckonto.IsDemoKey("DEMO"));
            Assert.Null(this.ckonto.GetLicenseKeyExpireDate());
            Assert.Equal(new DateTime(2027, 12, 1), new cKontoNET("261201:ABCDEF").GetLicenseKeyExpireDate());
            // Keys in other shapes give null instead of throwing.
            Assert.Null(new cKontoNET("ABCDEFGH").GetLicenseKeyExpireDate());
            Assert.Null(new cKontoNET("991399:ABCDEF").GetLicenseKeyExpireDate());
        }

        [Fact]
        public void InputErrorsThrow()
        {
            // Assert.Throws needs the exact type, so these must throw plain Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => this.ckonto.SetExecutablePath(Path.Combine(Path.GetTempPath(), "missing", "cKonto.exe")));
            Assert.Throws<Exception>(() => this.ckonto.VerifyAccount("1234567897", "1002003"));
            Assert.Throws<Exception>(() => this.ckonto.VerifyAccount("12345678970", "10020030"));
            // With no executable path, verification throws with exactly this message, while
            // GetVersionInfo only reports the module missing.
            Exception notStarted = Assert.Throws<Exception>(() => new cKontoNET("demo").VerifyAccount("1234567897", "10020030"));
            Assert.Equal("Failed to start cKonto.exe!", notStarted.Message);
        }
    }
}

// Stand-in for the cKonto.exe command-line tool that TormeZo.cKontoNET starts (the real tool can't be had here).
// It answers only the calls cKontoNET makes, in demo mode, from the small bank list in banks.txt beside it:
// account checks (check-digit methods 00 and 09), IBAN checks, IBAN generation, bank search and -v.
// It knows no valid licence key: every key other than "demo" is refused with code=8.
namespace cKonto
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal class Bank
    {
        public string Code, Name, Zip, Location, Bic, Method;
    }

    internal static class Program
    {
        private static readonly List<Bank> banks = new List<Bank>();
        private static readonly Dictionary<string, string> info = new Dictionary<string, string>();

        private static int Main(string[] args)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "banks.txt")))
            {
                string[] cells = line.Split(';');
                if (cells.Length == 6)
                {
                    banks.Add(new Bank { Code = cells[0], Name = cells[1], Zip = cells[2], Location = cells[3], Bic = cells[4], Method = cells[5] });
                }
                else if (line.Contains("="))
                {
                    string[] pair = line.Split(new[] { '=' }, 2);
                    info[pair[0]] = pair[1];
                }
            }

            Console.Write(Run(args));
            return 0;
        }

        private static string Run(string[] args)
        {
            if (args.Length == 1 && args[0] == "-v")
            {
                return "cKonto " + info["version"] + ", valid " + info["valid"];
            }

            string mode = args.Length > 0 && !args[0].StartsWith("-") && !args[0].Contains("=") ? args[0].ToLower() : "";
            string parameterString = args.Skip(mode == "" ? 0 : 1).Where(a => a != "-allinfo").FirstOrDefault() ?? "";
            if (parameterString == "")
            {
                return "code=5";
            }

            Dictionary<string, string> p = new Dictionary<string, string>();
            foreach (string part in parameterString.Split('&'))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                if (pair.Length < 2 || pair[0] == "")
                {
                    return "code=6";
                }

                p[pair[0].ToLower()] = pair[1];
            }

            if (mode == "search")
            {
                return Search(p);
            }

            if (!p.ContainsKey("key"))
            {
                return "code=5";
            }

            if (p["key"].ToLower() != "demo")
            {
                return "code=8";
            }

            switch (mode)
            {
                case "":
                case "sepa":
                    if (p.ContainsKey("ibn")) return CheckIBAN(p["ibn"].ToUpper(), p.ContainsKey("bic") ? p["bic"].ToUpper() : "");
                    if (mode == "" && p.ContainsKey("knr") && p.ContainsKey("blz")) return CheckAccount(p["knr"], p["blz"]);
                    return "code=5";
                case "iban":
                    if (!p.ContainsKey("knr") || !p.ContainsKey("blz") || !p.ContainsKey("ccd")) return "code=5";
                    return GenerateIBAN(p["knr"], p["blz"], p["ccd"].ToUpper(), p["key"]);
                default:
                    return "code=6";
            }
        }

        // 2 malformed bank code, 3 malformed account number, 7 unknown bank, 9 no check method, 1 valid, 0 invalid
        private static int Check(string AccountNumber, string BankCode, out Bank Bank)
        {
            Bank = null;
            if (!Regex.IsMatch(BankCode, "^[0-9]{8}$")) return 2;
            if (!Regex.IsMatch(AccountNumber, "^[0-9]{1,10}$")) return 3;

            Bank = banks.FirstOrDefault(b => b.Code == BankCode);
            if (Bank == null) return 7;
            if (Bank.Method == "09") return 9;

            // method 00: modulus 10, weights 2,1,2,1,... from the right, cross sums of the products
            string digits = AccountNumber.PadLeft(10, '0');
            int sum = 0;
            for (int i = 0; i < 9; i++)
            {
                int product = (digits[8 - i] - '0') * (i % 2 == 0 ? 2 : 1);
                sum += product / 10 + product % 10;
            }

            return (10 - sum % 10) % 10 == digits[9] - '0' ? 1 : 0;
        }

        private static string BankFields(Bank Bank)
        {
            return "name=" + Bank.Name + "&blz=" + Bank.Code + "&zip=" + Bank.Zip + "&location=" + Bank.Location + "&bic=" + Bank.Bic;
        }

        private static int Mod97(string Value)
        {
            int rest = 0;
            foreach (char c in Value)
            {
                int digit = char.IsDigit(c) ? c - '0' : c - 'A' + 10;
                rest = (rest * (digit > 9 ? 100 : 10) + digit) % 97;
            }

            return rest;
        }

        private static string GermanIBAN(string AccountNumber, string BankCode)
        {
            string bban = BankCode + AccountNumber.PadLeft(10, '0');
            return "DE" + (98 - Mod97(bban + "DE00")).ToString("00") + bban;
        }

        private static string CheckAccount(string AccountNumber, string BankCode)
        {
            Bank bank;
            int code = Check(AccountNumber, BankCode, out bank);
            if (bank == null) return "code=" + code;

            return BankFields(bank) + (code == 1 ? "&ibn=" + GermanIBAN(AccountNumber, BankCode) : "") + "&code=" + code;
        }

        private static string CheckIBAN(string IBAN, string BIC)
        {
            if (BIC != "" && !Regex.IsMatch(BIC, "^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$")) return "code=2";
            if (!Regex.IsMatch(IBAN, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$")) return "code=3";
            if (IBAN.StartsWith("DE") && !Regex.IsMatch(IBAN, "^DE[0-9]{20}$")) return "code=4";
            if (Mod97(IBAN.Substring(4) + IBAN.Substring(0, 4)) != 1) return "code=0";

            if (!IBAN.StartsWith("DE"))
            {
                // a foreign IBAN can't be looked up: a BIC with it is untestable
                return "country=" + IBAN.Substring(0, 2) + "&code=" + (BIC == "" ? 1 : 9);
            }

            string accountNumber = IBAN.Substring(12).TrimStart('0');
            Bank bank;
            int code = Check(accountNumber == "" ? "0" : accountNumber, IBAN.Substring(4, 8), out bank);
            if (bank == null) return "code=" + code;

            if (code == 1 && BIC != "" && BIC.PadRight(11, 'X') != bank.Bic.PadRight(11, 'X')) code = 9;

            return BankFields(bank) + "&knr=" + accountNumber + "&country=DE&code=" + code;
        }

        private static string GenerateIBAN(string AccountNumber, string BankCode, string CountryCode, string Key)
        {
            if (CountryCode != "DE") return "code=4";

            Bank bank;
            int code = Check(AccountNumber, BankCode, out bank);
            if (code != 1) return "code=" + code;

            return "ibn=" + GermanIBAN(AccountNumber, BankCode) + "&bic=" + bank.Bic + "&key=" + Key + "&code=1";
        }

        private static string Search(Dictionary<string, string> p)
        {
            if (!new[] { "nam", "loc", "blz", "zip" }.Any(p.ContainsKey)) return "code=5";
            if (p.ContainsKey("zip") && !Regex.IsMatch(p["zip"], "^[0-9]{1,5}$")) return "code=2";
            if (p.ContainsKey("loc") && !Regex.IsMatch(p["loc"], @"^[\p{L}0-9 .()-]{2,50}$")) return "code=3";
            if (p.ContainsKey("nam") && !Regex.IsMatch(p["nam"], @"^[\p{L}0-9 .()-]{2,50}$")) return "code=4";
            if (p.ContainsKey("blz") && !Regex.IsMatch(p["blz"], "^[0-9]{1,8}$")) return "code=8";

            int max = int.MaxValue;
            if (p.ContainsKey("max") && (!int.TryParse(p["max"], out max) || max < 1)) return "code=7";

            Func<string, string, bool> part = (value, key) => !p.ContainsKey(key) || value.IndexOf(p[key], StringComparison.OrdinalIgnoreCase) >= 0;
            Func<string, string, bool> start = (value, key) => !p.ContainsKey(key) || value.StartsWith(p[key]);
            List<Bank> found = banks.Where(b => part(b.Name, "nam") && part(b.Location, "loc") && start(b.Code, "blz") && start(b.Zip, "zip")).ToList();

            // one line a bank, then the code on a last line
            return string.Concat(found.Take(max).Select(b => BankFields(b) + "\n")) + "code=" + (found.Count == 0 ? 0 : found.Count > max ? 9 : 1) + "\n";
        }
    }
}

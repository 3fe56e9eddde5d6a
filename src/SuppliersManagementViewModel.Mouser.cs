/*
 * Moves Mouser settings between this view model and the INI text in the supplier options, under
 * the "Mouser" section. Region is stored under the key "Locale", while the other properties use
 * their own names. Static helpers read one CSV of Mouser locations to build the choice lists. The
 * lists are countries, and the currencies and languages available for a given country. Each helper
 * re-reads the file on every call.
 */
using System.Collections.Generic;
using System.Linq;
using CatalogManagement.Classes;
using IniParser.Model;
using IniParser.Parser;

namespace CatalogManagement.ViewModel
{
    public class MouserViewModel : SuppliersViewModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Language, Region and Currency are not set in the constructor and stay null until Init
        /// finds the section.
        /// </summary>
        public string Language { get; set; }
        public string Region { get; set; }
        public string Currency { get; set; }

        public MouserViewModel()
        {
            BrandName = "Mouser";
            UserName = string.Empty;
            Password = string.Empty;
        }

        public override void Init(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier Supplier, Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions SupplierOptions)
        {
            base.Init(Supplier, SupplierOptions);
            if (SupplierOptions != null && !string.IsNullOrEmpty(SupplierOptions.Data))
            {
                var parser = new IniDataParser {Configuration = {CommentChar = '#'}};
                var data = parser.Parse(SupplierOptions.Data);
                if (data.Sections[BrandName] != null)
                {
                    UserName = data[BrandName]["UserName"];
                    Password = data[BrandName]["Password"];
                    Language = data[BrandName]["Language"];
                    // The "Locale" key must match the one written in FillCATSupplierOptions, or
                    // the value would not round-trip.
                    Region = data[BrandName]["Locale"];
                    Currency = data[BrandName]["Currency"];
                }
            }
        }

        public override void FillCATSupplier(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier Supplier)
        {
            base.FillCATSupplier(Supplier);
        }

        public override void FillCATSupplierOptions(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions SupplierOptions)
        {
            base.FillCATSupplierOptions(SupplierOptions);
            var parser = new IniDataParser();
            parser.Configuration.CommentChar = '#';
            IniData data = null;
            if (string.IsNullOrEmpty(SupplierOptions.Data))
            {
                data = new IniData();
            }
            else
            {
                data = parser.Parse(SupplierOptions.Data);
            }
            var needRewritePassword = true;
            // Skips the password only when a stored user name exists, the form has a user name,
            // and the form's password is blank. Example: stored "u", form "u"/"" keeps the old
            // password.
            if (data.Sections[BrandName] != null && !string.IsNullOrEmpty(data[BrandName]["UserName"]) && !string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password))
                needRewritePassword = false;
            if (needRewritePassword)
            {
                AddValueToIni(data, BrandName, "Password", Password);
            }
            AddValueToIni(data, BrandName, "UserName", UserName);
            AddValueToIni(data, BrandName, "Language", Language);
            AddValueToIni(data, BrandName, "Locale", Region);
            AddValueToIni(data, BrandName, "Currency", Currency);
            SupplierOptions.Data = data.ToString();
        }

        /// <summary>
        /// Skips the header row and drops rows that FromString returns as null. It returns an empty
        /// list when the CSV file is missing.
        /// </summary>
        private static List<MouserOptions> getOptions()
        {
            var result = new List<MouserOptions>();
            var rows = ReadAllLines("Mouser/MouserLocations.csv");
            if (rows != null)
            {
                for (var i = 1; i < rows.Length; i++)
                {
                    var rg = MouserOptions.FromString(rows[i]);
                    if (rg != null)
                        result.Add(rg);
                }
            }
            return result;
        }

        /// <summary>
        /// Distinct works on (LocaleCode, Country) pairs, but the dictionary is keyed by Country
        /// alone. So each country must appear with only one LocaleCode, since ToDictionary throws
        /// on a duplicate key. Key and value are both the country text.
        /// </summary>
        public static Dictionary<string, string> GetRegions()
        {
            var mos = getOptions();
            return mos.Select(opt => new { opt.LocaleCode, opt.Country }).Distinct().
                ToDictionary(g => g.Country, g => g.Country);
        }

        /// <summary>
        /// Keeps rows whose Country matches exactly and returns CurrencyCode mapped to currency
        /// name. An unknown country yields an empty dictionary. One code paired with two different
        /// names would make ToDictionary throw.
        /// </summary>
        public static Dictionary<string, string> GetCurrenciesForRegion(string Country)
        {
            var mos = getOptions();
            return mos.Where(opt => opt.Country == Country).Select(opt => new {opt.CurrencyCode, opt.Currency}).Distinct().
                ToDictionary(g => g.CurrencyCode, g => g.Currency);
        }

        /// <summary>
        /// LanguageCode takes part only in Distinct; the result maps each language name to itself.
        /// Two codes sharing one name would collide and throw.
        /// </summary>
        public static Dictionary<string, string> GetLanguagesForRegion(string Country)
        {
            var mos = getOptions();
            return mos.Where(opt => opt.Country == Country).Select(opt => new { opt.LanguageCode, opt.Language }).Distinct().
                ToDictionary(g => g.Language, g => g.Language);
        }
    }
}

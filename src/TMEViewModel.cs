/*
 * Keeps the country, currency and API key settings of the TME supplier and stores them in an INI
 * section named after BrandName ("TME"). Static helpers read the country list from TME/TME.jsn,
 * which is read and deserialised again on every call, to offer countries, their currencies and a
 * default currency. Init calls the base first and then reads the three values from the stored
 * options text. FillCATSupplierOptions calls the base first and then writes the three values into
 * that section, keeping the rest of the INI content.
 */
using CatalogManagement.Classes;
using IniParser.Model;
using IniParser.Parser;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Altium.Sdk.DxpAppServer.PartCatalog;

namespace CatalogManagement.ViewModel
{
    public class TMEViewModel : SuppliersViewModel
    {
        public TMEViewModel()
        {
            BrandName = "TME";
        }

        public string Country { get; set; }
        public string Currency { get; set; }
        public string ApiKey { get; set; }

        /// <summary>
        /// Returns an empty list when the file text is empty, and passes on ParseJSON's result,
        /// which can be null, otherwise.
        /// </summary>
        public static List<TMECountry> GetCountries()
        {
            var countryResult = new List<TMECountry>();
            var jsonText = ReadAllText(@"TME/TME.jsn");
            if (!string.IsNullOrEmpty(jsonText))
            {
                countryResult = ParseJSON(jsonText);
            }
            return countryResult;
        }

        public static List<string> GetCurrenciesForCountry(string countryId)
        {
            var currencyResult = new List<string>();
            var jsonText = ReadAllText(@"TME/TME.jsn");
            if (!string.IsNullOrEmpty(jsonText))
            {
                var countryList = ParseJSON(jsonText);
                // Only the first country whose id exactly equals countryId is used, and an unknown
                // id leaves the empty list.
                var selectedCountry = countryList.FirstOrDefault(c => c.CountryId == countryId);
                if (selectedCountry != null)
                {
                    currencyResult = selectedCountry.CurrencyList;
                }
            }
            return currencyResult;
        }

        /// <summary>
        /// Returns an empty string when the file is empty or the country id is not found.
        /// </summary>
        public static string GetDefaultCurrencyForCountry(string countryId)
        {
            var defaultCurrency = string.Empty;
            var countries = new List<TMECountry>();
            var jsonText = ReadAllText(@"TME/TME.jsn");
            if (!string.IsNullOrEmpty(jsonText))
            {
                countries = ParseJSON(jsonText);
                var selectedCountry = countries.FirstOrDefault(c => c.CountryId == countryId);
                if (selectedCountry != null)
                {
                    defaultCurrency = selectedCountry.Currency;
                }
            }
            return defaultCurrency;
        }

        /// <summary>
        /// Returns early, leaving Country, Currency and ApiKey unchanged, when there are no options
        /// or the Data is empty.
        /// </summary>
        public override void Init(CATSupplier supplier, CATSupplierOptions supplierOptions)
        {
            base.Init(supplier, supplierOptions);
            var parser = new IniDataParser {Configuration = {CommentChar = '#'}};
            if ((supplierOptions == null) || string.IsNullOrEmpty(supplierOptions.Data))
                return;
            
            var parsedData = parser.Parse(supplierOptions.Data);
            // The values are read only when the text has a section named after BrandName;
            // otherwise the properties stay as they were.
            if (null != parsedData.Sections[BrandName])
            {
                Country = parsedData[BrandName]["Country"];
                Currency = parsedData[BrandName]["Currency"];
                ApiKey = parsedData[BrandName]["ApiKey"];
            }
        }

        public override void FillCATSupplier(CATSupplier supplier)
        {
            base.FillCATSupplier(supplier);
        }

        public override void FillCATSupplierOptions(CATSupplierOptions supplierOptions)
        {
            base.FillCATSupplierOptions(supplierOptions);
            var parser = new IniDataParser();
            parser.Configuration.CommentChar = '#';

            // Parsing the existing Data, instead of starting fresh, keeps any other sections and
            // keys already stored there. An empty IniData is used only when there is no Data.
            var parsedData = string.IsNullOrEmpty(supplierOptions.Data) ? new IniData() : parser.Parse(supplierOptions.Data);
            AddValueToIni(parsedData, BrandName, "Country", Country);
            AddValueToIni(parsedData, BrandName, "Currency", Currency);
            AddValueToIni(parsedData, BrandName, "ApiKey", ApiKey);

            // The options Data is replaced by the re-serialised INI text, which now includes the
            // TME section.
            supplierOptions.Data = parsedData.ToString();
        }

        #region helperMethods

        /// <summary>
        /// Parse JSON object which contains country json and convert it in to list of TMECountry objects
        /// </summary>
        /// <param name="json">json string containing countries definitions</param>
        /// <returns>list of TMECountry typed objects</returns>
        private static List<TMECountry> ParseJSON(string json)
        {
            // The JSON text is encoded as UTF-16 bytes into a memory stream for the serializer. It
            // returns null only when ReadObject gives no TMECountries instance.
            TMECountries result = null;
            var ser = new DataContractJsonSerializer(typeof(TMECountries));
            using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                stream.Position = 0;
                result = ser.ReadObject(stream) as TMECountries;
            }
            if (result != null)
            {
                return result.CountryList;
            }
            return null;
        }

        #endregion
    }
}

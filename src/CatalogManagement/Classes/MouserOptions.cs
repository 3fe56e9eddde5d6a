/*
 * Parses one line of six comma-separated fields into trimmed properties, in the order locale code,
 * country, currency code, currency, language code, language.
 */
namespace CatalogManagement.Classes
{
    /// <summary>One row of Mouser/MouserLocations.csv: LocaleCode,Country,CurrencyCode,Currency,LanguageCode,Language.</summary>
    public class MouserOptions
    {
        public string LocaleCode { get; set; }
        public string Country { get; set; }
        public string CurrencyCode { get; set; }
        public string Currency { get; set; }
        public string LanguageCode { get; set; }
        public string Language { get; set; }

        public static MouserOptions FromString(string line)
        {
            var fields = line.Split(',');
            // Any other count gives null, so a line whose currency name holds a comma splits into
            // seven fields and is rejected rather than shifted.
            if (fields.Length != 6)
                return null;
            return new MouserOptions
            {
                LocaleCode = fields[0].Trim(), Country = fields[1].Trim(), CurrencyCode = fields[2].Trim(),
                Currency = fields[3].Trim(), LanguageCode = fields[4].Trim(), Language = fields[5].Trim()
            };
        }
    }
}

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
            var f = line.Split(',');
            if (f.Length != 6)
                return null;
            return new MouserOptions
            {
                LocaleCode = f[0].Trim(), Country = f[1].Trim(), CurrencyCode = f[2].Trim(),
                Currency = f[3].Trim(), LanguageCode = f[4].Trim(), Language = f[5].Trim()
            };
        }
    }
}

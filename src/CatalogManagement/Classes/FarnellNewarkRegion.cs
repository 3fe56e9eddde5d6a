/*
 * Parses one line into a trimmed vendor name, locale code and display name; any count of comma
 * fields other than three, a blank line's single field included, gives null rather than throwing.
 */
namespace CatalogManagement.Classes
{
    /// <summary>One row of Farnell/Element14Regions.csv: VendorName,LocaleCode,Name.</summary>
    public class FarnellNewarkRegion
    {
        public string VendorName { get; set; }
        public string LocaleCode { get; set; }
        public string Name { get; set; }

        public static FarnellNewarkRegion FromString(string line)
        {
            var fields = line.Split(',');
            if (fields.Length != 3)
                return null;
            return new FarnellNewarkRegion { VendorName = fields[0].Trim(), LocaleCode = fields[1].Trim(), Name = fields[2].Trim() };
        }
    }
}

/*
 * Splits a line on commas into a trimmed region code and name, or gives null when there are not
 * exactly two fields.
 */
namespace CatalogManagement.Classes
{
    /// <summary>One row of DigiKeyRegions.csv: Code,Name.</summary>
    public class DigiKeyRegion
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public static DigiKeyRegion FromString(string line)
        {
            var fields = line.Split(',');
            return fields.Length == 2 ? new DigiKeyRegion { Code = fields[0].Trim(), Name = fields[1].Trim() } : null;
        }
    }
}

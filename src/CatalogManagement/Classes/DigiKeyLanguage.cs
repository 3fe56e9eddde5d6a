/*
 * Parses a line into a trimmed code and name; a line that doesn't split into exactly two comma
 * fields, such as a name holding a comma, gives null.
 */
namespace CatalogManagement.Classes
{
    /// <summary>One row of DigiKeyLanguages.csv: Code,Name.</summary>
    public class DigiKeyLanguage
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public static DigiKeyLanguage FromString(string line)
        {
            var fields = line.Split(',');
            return fields.Length == 2 ? new DigiKeyLanguage { Code = fields[0].Trim(), Name = fields[1].Trim() } : null;
        }
    }
}

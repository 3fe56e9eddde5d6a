/*
 * Keeps the settings of an ODBC supplier and moves its INI-formatted options text between the
 * stored supplier options and a temporary file on disk. Init copies the stored file name and hands
 * the stored Data to SupplierFileInfo. SupplierFileInfo parses that text with '#' comments and
 * pulls out the DatabaseLinks connection string, the paths and any field-to-parameter mappings.
 * FillCATSupplierOptions works the other way: it takes the text from TempFilePath, can rewrite its
 * connection string with SupFileInfo, and writes the result into the options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CatalogManagement.ViewModel
{
    public class OdbcViewModel : SuppliersViewModel
    {
        public string Filename { get; set; }
        public string TempFilePath { get; set; }
        public string ConnectionString { get; set; }
        public SupplierFileInfo SupFileInfo { get; set; }
        public string AbsolutePath { get; set; }

        public OdbcViewModel()
        {
            BrandName = "Odbc";
            SupFileInfo = new SupplierFileInfo();
            Filename = String.Empty;
            ConnectionString = String.Empty;
            TempFilePath = String.Empty;
        }

        /// <summary>
        /// Acts only when options exist and carry a file name; otherwise every property keeps its
        /// constructor default. The Supplier argument is not read here.
        /// </summary>
        public override void Init(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier Supplier, Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions SupplierOptions)
        {
            if ((SupplierOptions != null) && !String.IsNullOrEmpty(SupplierOptions.FileName))
            {
                Filename = SupplierOptions.FileName;
                // Data is parsed before Filename is set, and an empty Data leaves SupFileInfo's
                // parsed fields at their defaults.
                SupFileInfo.InitByIniDataStr(SupplierOptions.Data);
                SupFileInfo.Filename = SupplierOptions.FileName;
            }
        }

        public override void FillCATSupplier(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier Supplier)
        {
            base.FillCATSupplier(Supplier);
        }

        /// <summary>
        /// The order matters because each step builds on Data as the previous one left it: read the
        /// temp file, optionally rewrite the connection string, and finally clear everything when
        /// no file name is set.
        /// </summary>
        public override void FillCATSupplierOptions(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions SupplierOptions)
        {
            base.FillCATSupplierOptions(SupplierOptions);
            string fileText = String.Empty;
            if (!string.IsNullOrEmpty(Filename) && !string.IsNullOrEmpty(TempFilePath))
            {
                // The file is read only when both a file name and a temp path exist, and the whole
                // file is taken as UTF-8 text.
                fileText = System.IO.File.ReadAllText(TempFilePath, new UTF8Encoding(false));
            }
            SupplierOptions.FileName = Filename;
            // An empty or unread file leaves the Data already in the options unchanged.
            if (!string.IsNullOrEmpty(fileText))
                SupplierOptions.Data = fileText;

            if (!String.IsNullOrEmpty(AbsolutePath) && !string.IsNullOrEmpty(SupplierOptions.Data))
            {
                // The text goes through the INI parser and comes back as the parser's
                // re-serialised form, with DatabaseLinks/ConnectionString set to this view model's
                // ConnectionString.
                SupplierOptions.Data = SupFileInfo.ReplaceConnectionStrings(SupplierOptions.Data, ConnectionString);
            }

            // This runs last, so an empty Filename nulls both fields even if the steps above had
            // set them.
            if (string.IsNullOrEmpty(Filename))
            {
                SupplierOptions.FileName = null;
                SupplierOptions.Data = null;
            }
        }
    }

    /// <summary>
    /// Holds the values read from one supplier INI text; InitByIniDataStr fills it, and
    /// ReplaceConnectionStrings uses no instance state.
    /// </summary>
    public class SupplierFileInfo
    {
        /// <summary>
        /// Maps a database field name to a parameter name, with one entry per FieldMap section that
        /// has both options.
        /// </summary>
        public Dictionary<string, string> FieldMapping;

        public SupplierFileInfo()
        {
            FieldMapping = new Dictionary<string, string>();
            Filename = String.Empty;
            ConnectionString = String.Empty;
            TempFilePath = String.Empty;
            DatabasePathRelative = String.Empty;
        }

        public string Filename { get; set; }
        public string TempFilePath { get; set; }
        public string ConnectionString { get; set; }
        public string DatabasePathRelative { get; set; }
        public string ConnectionStringWithoutPath { get; set; }
        public string LibraryDatabasePath { get; set; }       

        /// <summary>
        /// A null or empty string does nothing. FieldMapping is never cleared, so a second call
        /// adds to the entries from the first.
        /// </summary>
        public void InitByIniDataStr(string IniDataStr)
        {
            if (!string.IsNullOrEmpty(IniDataStr))
            {
                IniParser.Parser.IniDataParser parser = new IniParser.Parser.IniDataParser();
                parser.Configuration.CommentChar = '#';

                IniParser.Model.IniData parsedData = parser.Parse(IniDataStr);

                ConnectionString = parsedData["DatabaseLinks"]["ConnectionString"] ?? String.Empty;

                // Get table mapping
                var mappedSections = parsedData.Sections.Where(s => s.SectionName.Contains("FieldMap"));
                foreach (var section in mappedSections)
                {
                    // The Options value is a '|'-separated list. For example,
                    // "FieldName=PartNo|ParameterName=Value" splits into the two parts below.
                    var optionsKeyValue = section.Keys["Options"];
                    if (!string.IsNullOrEmpty(optionsKeyValue))
                    {
                        var options = optionsKeyValue.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        var mappingOptions = options.Where(a => a.Contains("FieldName") || a.Contains("ParameterName"));
                        var fieldName = mappingOptions.FirstOrDefault(a => a.Contains("FieldName"));
                        var parameterName = mappingOptions.FirstOrDefault(a => a.Contains("ParameterName"));

                        if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(parameterName))
                        {
                            // Each part is split on '=' and only index 1 is kept, so
                            // "FieldName=PartNo" gives key "PartNo". Text after a second '=' is
                            // dropped, and a field name already in the dictionary makes Add throw.
                            this.FieldMapping.Add(fieldName.Split(new string[] { "=" }, StringSplitOptions.None)[1], parameterName.Split(new string[] { "=" }, StringSplitOptions.None)[1]);
                        }
                    }
                }

                // Unlike ConnectionString, these two get no empty-string fallback.
                DatabasePathRelative = parsedData["DatabaseLinks"]["DatabasePathRelative"];
                LibraryDatabasePath = parsedData["DatabaseLinks"]["LibraryDatabasePath"];

                // The connection string is entered by the user and can be anything
                // 1. Extract the 'Data Source=...' part of this connection string (up to the next ';')
                // 2. Replace this part with 'Data Source=[]' and store as ConnectionStringWithoutPath
                var path = GetPathFromConnectionString(ConnectionString);
                if (!string.IsNullOrEmpty(path))
                {
                    // Every occurrence of the extracted piece is replaced. For example,
                    // "Provider=X;Data Source=C:\db.mdb;" becomes "Provider=X;Data Source=[];".
                    // When no path is found, ConnectionStringWithoutPath stays as it was, which is
                    // null after construction.
                    ConnectionStringWithoutPath = ConnectionString.Replace(path, "Data Source=[]");
                }
            }
        }

        /// <summary>
        /// Parses the given text, overwrites DatabaseLinks/ConnectionString with the argument, and
        /// returns the re-serialised INI text.
        /// </summary>
        public string ReplaceConnectionStrings(string IniDataStr, string connectionString)
        {
            IniParser.Parser.IniDataParser parser = new IniParser.Parser.IniDataParser();
            parser.Configuration.CommentChar = '#';

            IniParser.Model.IniData parsedData = parser.Parse(IniDataStr);

            parsedData["DatabaseLinks"]["ConnectionString"] = connectionString;

            return parsedData.ToString();
        }

        /// <summary>
        /// Returns the "Data Source=..." piece, keyword included and the ';' excluded, or an empty
        /// string. The search is case-sensitive.
        /// </summary>
        private string GetPathFromConnectionString(string connectionString)
        {
            var path = string.Empty;
            // get index in connectionString of keyword 'Data Source'
            int dataSourceStartIndex = connectionString.IndexOf("Data Source");
            if (dataSourceStartIndex >= 0)
            {
                // get end index of ';' after keyword 'Data Source'
                int dataSourceEndIndex = connectionString.IndexOf(";", dataSourceStartIndex);
                // A match needs a ';' after the keyword. A Data Source at the end of the string
                // with no trailing ';' yields an empty path.
                if (dataSourceEndIndex > dataSourceStartIndex)
                {
                    path = connectionString.Substring(dataSourceStartIndex, dataSourceEndIndex - dataSourceStartIndex);
                }
            }
            return path;   
        }
    }
}

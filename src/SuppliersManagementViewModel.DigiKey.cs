/*
 * Moves Digi-Key settings (UserName, Password, Language, Region) between this view model and the
 * INI text in the supplier options, under the "Digi-Key" section. The constructor also fills the
 * region and language choice lists from CSV resource files through ReadAllLines. So every
 * construction touches the file system. FillCATSupplierOptions keeps the stored password when a
 * user name exists on both sides and the form's password is blank. Otherwise it writes whatever
 * Password holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CatalogManagement.Classes;
using IniParser.Model;
using IniParser.Parser;

namespace CatalogManagement.ViewModel
{
    public class DigiKeyViewModel : SuppliersViewModel
    {
        public DigiKeyViewModel()
        {
            BrandName = "Digi-Key";
            UserName = string.Empty;
            Password = string.Empty;
            FillRegions();
            FillLanguages();
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Unlike UserName and Password, Language and Region are not set in the constructor. They
        /// stay null until Init finds the section.
        /// </summary>
        public string Language { get; set; }
        public string Region { get; set; }

        public List<DigiKeyRegion> AvailableRegions { get; set; }

        public List<DigiKeyLanguage> AvailableLanguages { get; set; }

        public override void Init(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier supplier,
                                  Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions supplierOptions)
        {
            base.Init(supplier, supplierOptions);
            if (supplierOptions != null && !string.IsNullOrEmpty(supplierOptions.Data))
            {
                var parser = new IniDataParser {Configuration = {CommentChar = '#'}};
                var data = parser.Parse(supplierOptions.Data);
                if (data.Sections[BrandName] != null)
                {
                    UserName = data[BrandName]["UserName"];
                    Password = data[BrandName]["Password"];
                    Language = data[BrandName]["Language"];
                    Region = data[BrandName]["Region"];
                }
            }
        }

        public override void FillCATSupplier(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier supplier)
        {
            base.FillCATSupplier(supplier);
        }

        public override void FillCATSupplierOptions(
            Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions supplierOptions)
        {
            base.FillCATSupplierOptions(supplierOptions);
            var parser = new IniDataParser();
            parser.Configuration.CommentChar = '#';
            IniData data = null;
            if (string.IsNullOrEmpty(supplierOptions.Data))
            {
                data = new IniData();
            }
            else
            {
                data = parser.Parse(supplierOptions.Data);
            }
            var needRewritePassword = true;
            // Example: stored UserName "u", form UserName "u", form Password "" gives false, so
            // the old password line is left untouched.
            if (data.Sections[BrandName] != null && !string.IsNullOrEmpty(data[BrandName]["UserName"]) && !string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password))
                needRewritePassword = false;
            if (needRewritePassword)
            {
                AddValueToIni(data, BrandName, "Password", Password);
            }
            AddValueToIni(data, BrandName, "UserName", UserName);
            AddValueToIni(data, BrandName, "Language", Language);
            AddValueToIni(data, BrandName, "Region", Region);
            supplierOptions.Data = data.ToString();
        }

        /// <summary>
        /// Builds a fresh list each call. When the CSV file is missing, ReadAllLines returns null
        /// and the list stays empty. Rows for which FromString returns null are dropped.
        /// </summary>
        private void FillRegions()
        {
            AvailableRegions = new List<DigiKeyRegion>();
            var rows = ReadAllLines("DigiKeyRegions.csv");
            if (rows != null)
            {
                // Starts at 1 to skip the header row.
                for (var i = 1; i < rows.Length; i++)
                {
                    var rg = DigiKeyRegion.FromString(rows[i]);
                    if(rg !=null)
                        AvailableRegions.Add(rg);
                }
            }
        }

        /// <summary>
        /// Same CSV loading pattern as FillRegions, applied to the language file.
        /// </summary>
        private void FillLanguages()
        {
            AvailableLanguages = new List<DigiKeyLanguage>();
            var rows = ReadAllLines("DigiKeyLanguages.csv");
            if (rows != null)
            {
                for (var i = 1; i < rows.Length; i++)
                {
                    var lang = DigiKeyLanguage.FromString(rows[i]);
                    if (lang != null)
                        AvailableLanguages.Add(lang);
                }
            }
            // Sets the process-wide "Temp" variable to the system temp path. It runs on every
            // construction, whether or not the language file exists.
            Environment.SetEnvironmentVariable("Temp", Path.GetTempPath());
        }
    }
}

/*
 * Shared logic for the Farnell and Newark view models. It stores UserName, Password and LocaleCode
 * in the INI section named by BrandName. Subclass constructors run after this one and replace
 * BrandName. That choice therefore decides both the INI section read and written and the vendor
 * rows GetRegions returns. Region rows come from one shared CSV file for both vendors, filtered by
 * VendorName.
 */
using System.Collections.Generic;
using System.Linq;
using CatalogManagement.Classes;
using IniParser.Model;
using IniParser.Parser;

namespace CatalogManagement.ViewModel
{
    public class FarnellNewarkViewModel : SuppliersViewModel
    {
        public FarnellNewarkViewModel()
        {
            // Used as-is only when this class is created directly; subclasses overwrite it.
            BrandName = "FarnellNewark";
            UserName = string.Empty;
            Password = string.Empty;
            LocaleCode = string.Empty;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string LocaleCode { get; set; }

        public override void Init(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier supplier, Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions supplierOptions)
        {
            base.Init(supplier, supplierOptions);
            if (supplierOptions != null && !string.IsNullOrEmpty(supplierOptions.Data))
            {
                var parser = new IniDataParser {Configuration = {CommentChar = '#'}};
                // Parsed with the same '#' comment setting used when saving, so the text
                // round-trips.
                var data = parser.Parse(supplierOptions.Data);
                if (data.Sections[BrandName] != null)
                {
                    UserName = data[BrandName]["UserName"];
                    Password = data[BrandName]["Password"];
                    LocaleCode = data[BrandName]["LocaleCode"];
                }
            }
        }

        public override void FillCATSupplier(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier supplier)
        {
            base.FillCATSupplier(supplier);
        }

        public override void FillCATSupplierOptions(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions supplierOptions)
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
            // The stored password is kept only when a user name is already stored, the form has
            // one too, and the form's password is blank. In every other case Password is written,
            // blank or not.
            if (data.Sections[BrandName] != null && !string.IsNullOrEmpty(data[BrandName]["UserName"]) && !string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password))
                needRewritePassword = false;
            if (needRewritePassword)
            {
                AddValueToIni(data, BrandName, "Password", Password);
            }
            AddValueToIni(data, BrandName, "UserName", UserName);
            // LocaleCode is written unconditionally, so an empty form value clears the stored one.
            AddValueToIni(data, BrandName, "LocaleCode", LocaleCode);
            supplierOptions.Data = data.ToString();
        }

        /// <summary>
        /// GetReg reads the file immediately, but the Where filter runs lazily when the result is
        /// enumerated. It compares against BrandName at that time, keeping only rows whose
        /// VendorName equals it exactly.
        /// </summary>
        public virtual IEnumerable<FarnellNewarkRegion> GetRegions()
        {
            return GetReg().Where(r => r.VendorName == BrandName);
        }

        /// <summary>
        /// Re-reads the CSV on each call and skips row 0 as a header. It returns an empty list when
        /// the file is missing, and omits rows that FromString rejects with null.
        /// </summary>
        protected List<FarnellNewarkRegion> GetReg()
        {
            var availableRegions = new List<FarnellNewarkRegion>();
            var rows = ReadAllLines("Farnell/Element14Regions.csv");
            if (rows != null)
            {
                for (var i = 1; i < rows.Length; i++)
                {
                    var rg = FarnellNewarkRegion.FromString(rows[i]);
                    if (rg != null)
                        availableRegions.Add(rg);
                }
            }
            return availableRegions;
        }
    }
}

/*
 * Moves Arrow settings (UserName, Password, Region) between this view model and the INI text in
 * the supplier options, under the "Arrow" section. Init reads the three keys when the section
 * exists. FillCATSupplierOptions merges them back into the parsed text and serialises it into
 * Data.
 */
using System.Collections.Generic;
using IniParser;
using IniParser.Model;
using IniParser.Parser;

namespace CatalogManagement.ViewModel
{
    public class ArrowViewModel : SuppliersViewModel
    {
        public ArrowViewModel()
        {
            BrandName = "Arrow";
            UserName = string.Empty;
            Password = string.Empty;
            Region = string.Empty;
            // Maps a region key to its display text; only one entry is offered.
            Regions = new Dictionary<string, string>
            {
                {"na", "North America"}
            };
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string Region { get; set; }
        public Dictionary<string, string> Regions { get; set; }

        public override void Init(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier supplier, Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions supplierOptions)
        {
            base.Init(supplier, supplierOptions);
            if (supplierOptions != null && !string.IsNullOrEmpty(supplierOptions.Data))
            {
                var parser = new IniDataParser {Configuration = {CommentChar = '#'}};
                var data = parser.Parse(supplierOptions.Data);
                if (data.Sections[BrandName] != null)
                {
                    Region = data[BrandName]["Region"];
                    UserName = data[BrandName]["UserName"];
                    Password = data[BrandName]["Password"];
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
            // Password is skipped only when all of these hold: the stored section already has a
            // non-empty UserName, the form has a non-empty UserName, and the form's Password is
            // blank. For example, a stored "u" with form "u" and "" keeps the old password. With
            // no stored section, the password is written even when blank.
            var needRewritePassword = true;
            if (data.Sections[BrandName] != null && !string.IsNullOrEmpty(data[BrandName]["UserName"]) && !string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password))
                needRewritePassword = false;
            if (needRewritePassword)
            {
                AddValueToIni(data, BrandName, "Password", Password);
            }
            // AddValueToIni creates the section and key on demand, so these calls also work on
            // brand-new data.
            AddValueToIni(data, BrandName, "UserName", UserName);
            AddValueToIni(data, BrandName, "Region", Region);
            supplierOptions.Data = data.ToString();
        }
    }
}

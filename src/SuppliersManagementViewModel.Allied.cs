/*
 * Moves Allied sign-in settings between this view model and the INI text kept in the supplier
 * options record, inside the section named by BrandName. Init reads UserName and Password after
 * the base class sets its part. FillCATSupplierOptions parses the stored text, or starts from
 * empty data, and writes the values back into the same section. It then serialises the result into
 * Data.
 */
using IniParser.Model;
using IniParser.Parser;

namespace CatalogManagement.ViewModel
{
    public class AlliedViewModel : SuppliersViewModel
    {
        public AlliedViewModel()
        {
            BrandName = "Allied";
            UserName = string.Empty;
            Password = string.Empty;
        }

        public string UserName { get; set; }
        public string Password { get; set; }

        public override void Init(Altium.Sdk.DxpAppServer.PartCatalog.CATSupplier supplier, Altium.Sdk.DxpAppServer.PartCatalog.CATSupplierOptions supplierOptions)
        {
            base.Init(supplier, supplierOptions);
            if (supplierOptions != null && !string.IsNullOrEmpty(supplierOptions.Data))
            {
                // '#' marks comment lines, matching the parser settings used when the text is
                // written back.
                var parser = new IniDataParser {Configuration = {CommentChar = '#'}};
                var data = parser.Parse(supplierOptions.Data);
                // When the section is absent, the constructor's empty defaults stay in place.
                if (data.Sections[BrandName] != null)
                {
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
            var data = string.IsNullOrEmpty(supplierOptions.Data) ? new IniData() : parser.Parse(supplierOptions.Data);
            // For example, UserName "u" with Password "" gives false, so the stored password
            // survives. UserName "" gives true, so the password is overwritten even if blank.
            var needRewritePassword = string.IsNullOrEmpty(UserName) || !string.IsNullOrEmpty(Password);
            if (needRewritePassword)
            {
                AddValueToIni(data, BrandName, "Password", Password);
            }
            AddValueToIni(data, BrandName, "UserName", UserName);
            supplierOptions.Data = data.ToString();
        }
    }
}

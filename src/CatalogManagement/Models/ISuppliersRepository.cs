/*
 * Declares a supplier repository contract: two lookups by a filter string returning supplier or
 * supplier-option lists, two matching updates, and a clear on an options list.
 */
using Altium.Sdk.DxpAppServer.PartCatalog;
using IniParser.Parser;

namespace CatalogManagement.Models
{
    public interface ISuppliersRepository
    {
        CATSupplierList GetCAT_Suppliers(string filter);
        CATSupplierOptionsList GetCAT_SupplierOptions(string filter);
        void UpdateCAT_Suppliers(CATSupplierList supList);
        void UpdateCAT_SupplierOptions(CATSupplierOptionsList supOptList);
        void ClearSupplierOptions(CATSupplierOptionsList supOptList);
    }
}

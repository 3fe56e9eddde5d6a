/*
 * Passes supplier and supplier-options reads, updates and deletes straight to the static
 * PartCatalogServer, with no checks, caching or state of its own; filter strings go through
 * unchanged, so their syntax is whatever the server accepts.
 */
using Altium.Sdk.DxpAppServer.PartCatalog;

namespace CatalogManagement.Models
{
    /// <summary>Reads and writes the supplier records on the part catalog server.</summary>
    public class SuppliersRepository : ISuppliersRepository
    {
        public CATSupplierList GetCAT_Suppliers(string filter)
        {
            return PartCatalogServer.GetCAT_Suppliers(filter);
        }

        public CATSupplierOptionsList GetCAT_SupplierOptions(string filter)
        {
            return PartCatalogServer.GetCAT_SupplierOptions(filter);
        }

        public void UpdateCAT_Suppliers(CATSupplierList supList)
        {
            PartCatalogServer.UpdateCAT_Suppliers(supList);
        }

        public void UpdateCAT_SupplierOptions(CATSupplierOptionsList supOptList)
        {
            PartCatalogServer.UpdateCAT_SupplierOptions(supOptList);
        }

        /// <summary>
        /// Clearing maps to the server's delete call on the given options records.
        /// </summary>
        public void ClearSupplierOptions(CATSupplierOptionsList supOptList)
        {
            PartCatalogServer.DeleteCAT_SupplierOptions(supOptList);
        }
    }
}

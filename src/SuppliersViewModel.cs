/*
 * Base view model for supplier settings pages, plus the static code linking the supplier
 * repository to per-supplier subclasses. Create loads every supplier and options record and builds
 * a subclass for each GUID through SupplierCreator.FactoryMethod. It copies the common fields,
 * then calls Init so the subclass can parse its INI options. Save reloads the supplier by GUID and
 * lets the view model fill the supplier and options records through the virtual Fill methods.
 * Subclasses call these first, before adding their INI data. Save then writes both records back.
 * ReadAllLines and ReadAllText locate supplier resource files one folder above the web application
 * root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Web;
using Altium.Sdk.DxpAppServer;
using Altium.Sdk.DxpAppServer.PartCatalog;
using Altium.Sdk.DxpAppServer.Web;
using CatalogManagement.Classes;
using CatalogManagement.Models;
using IniParser.Model;
using IniParser.Parser;

namespace CatalogManagement.ViewModel
{
    public class SuppliersViewModel
    {
        /// <summary>
        /// Maps refresh intervals in seconds to display labels; int.MaxValue stands for the "Live"
        /// choice.
        /// </summary>
        public static Dictionary<int, string> IntervalList { get; set; }
        static SuppliersViewModel()
        {
            IntervalList = new Dictionary<int, string>
            {
                {int.MaxValue, "Live"},
                {60, "1 minute"},
                {300, "5 minutes"},
                {600, "10 minutes"},
                {1800, "30 minutes"},
                {3600, "1 hour"},
                {18000, "5 hours"},
                {43200, "12 hours"},
                {86400, "1 day"},
                {432000, "5 days"},
                {864000, "10 days"}
            };
        }

        public SuppliersViewModel()
        {
            BrandName = string.Empty;
        }

        [Required]
        public string Guid { get; set; }
        [Required]
        public string Hrid { get; set; }
        public bool IsActive { get; set; }
        [Required]
        public int IntervalValue { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Example: 300 gives "5 minutes", while 120 is not listed and gives "120 sec".
        /// </summary>
        public string IntervalText
        {
            get
            {
                if (IntervalList.ContainsKey(IntervalValue))
                {
                    return IntervalList[IntervalValue];
                }

                return string.Format("{0} sec", IntervalValue);
            }
        }

        public string PartialViewName
        {
            // Example: BrandName "Digi-Key" gives "_EditDigi-KeySupplier"; the base class's empty
            // BrandName gives "_EditSupplier".
            get { return string.Format("_Edit{0}Supplier", BrandName); }
        }

        /// <summary>
        /// Subclass constructors set it. It names both the partial view and the INI section holding
        /// that supplier's settings.
        /// </summary>
        public string BrandName { get; protected set; }

        public static IEnumerable<SuppliersViewModel> Create(ISuppliersRepository suppliersRepository)
        {
            // The current HTTP identity must match a user of the account. The page is read-only
            // unless one of that user's groups is named "Administrators".
            var account = IDSUtils.CurrentProvider().GetAccountInfo();
            var user = account.Users.FirstOrDefault(u => u.UserName == System.Web.HttpContext.Current.User.Identity.Name);
            var isReadOnly = !GetUserGroups(user.Groups).Any(g => g == "Administrators");

            var suppliersVms = new List<SuppliersViewModel>();
            // All options are loaded once with an empty filter, then matched to each supplier by
            // SupplierGUID.
            var suppliersOptions = suppliersRepository.GetCAT_SupplierOptions(string.Empty);
            foreach (var supplier in suppliersRepository.GetCAT_Suppliers(string.Empty))
            {
                var supplierVm = SupplierCreator.FactoryMethod(supplier.GUID);
                supplierVm.IsReadOnly = isReadOnly;
                supplierVm.Guid = supplier.GUID;
                supplierVm.Hrid = supplier.HRID;
                supplierVm.IsActive = supplier.IsActive;
                var options = suppliersOptions.FirstOrDefault(m=>m.SupplierGUID == supplier.GUID);
                // With no options record, the default is 86400 seconds, which IntervalList shows
                // as "1 day".
                supplierVm.IntervalValue = options == null ? 1 * 24 * 60 * 60 : options.Interval;
                // Runs after the common fields are set. The options argument may be null, which
                // every shown override checks before parsing.
                supplierVm.Init(supplier, options);
                suppliersVms.Add(supplierVm);
            }
            return suppliersVms;
        }

        public static string[] ReadAllLines(string fileName)
        {
            var path = HttpContext.Current.Server.MapPath("~");
            // The trim matters because GetParent on a path ending in a separator returns that same
            // folder. For example, "C:\site\App\" becomes "C:\site\App", then "C:\site", then
            // "C:\site\PartCatalog\_PartCatalogResources\Suppliers\<fileName>".
            path = Directory.GetParent(path.TrimEnd('/', '\\')).FullName;
            path = Path.Combine(path, "PartCatalog", "_PartCatalogResources", "Suppliers", fileName);
            if (File.Exists(path))
            {
                return File.ReadAllLines(path);
            }
            // A missing file gives null; the shown callers check for it and fall back to empty
            // lists.
            return null;
        }

        public static string ReadAllText(string fileName)
        {
            var path = HttpContext.Current.Server.MapPath("~");
            path = Directory.GetParent(path.TrimEnd('/', '\\')).FullName;
            path = Path.Combine(path, "PartCatalog", "_PartCatalogResources", "Suppliers", fileName);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return null;
        }

        /// <summary>
        /// Creates the section and key only when absent, then sets the value. Other sections and
        /// keys stay as they were, which is what lets subclasses merge into the stored text.
        /// </summary>
        public static void AddValueToIni(IniData data, string section, string key, string value)
        {
            if (!data.Sections.ContainsSection(section))
                data.Sections.AddSection(section);
            if (!data.Sections[section].ContainsKey(key))
                data.Sections[section].AddKey(key);
            data.Sections[section][key] = value;
        }

        /// <summary>
        /// Does nothing when no supplier matches the GUID.
        /// </summary>
        public static void Save(ISuppliersRepository suppliersRepository, SuppliersViewModel viewModel)
        {
            var guid = EscapeFilterValue(viewModel.Guid);
            // The GUID goes into a quoted filter string, so its quotes are doubled first.
            var supplier = suppliersRepository.GetCAT_Suppliers(string.Format("GUID='{0}'", guid)).FirstOrDefault();
            if (supplier != null)
            {
                viewModel.FillCATSupplier(supplier);
                CATSupplierList suppliers = new CATSupplierList();
                suppliers.Add(supplier);
                suppliersRepository.UpdateCAT_Suppliers(suppliers);

                var suprOptions = suppliersRepository.GetCAT_SupplierOptions(string.Format("SupplierGUID='{0}'", guid));
                // With no stored options, a new record is added so that FillCATSupplierOptions
                // always has a target.
                if (suprOptions.Count == 0)
                {
                    suprOptions.Add(new CATSupplierOptions());
                }
                CATSupplierOptions options = suprOptions.First();
                // Only the first options record is filled. The same list then goes to
                // ClearSupplierOptions and, after that, UpdateCAT_SupplierOptions.
                viewModel.FillCATSupplierOptions(options);
                suppliersRepository.ClearSupplierOptions(suprOptions);
                suppliersRepository.UpdateCAT_SupplierOptions(suprOptions);
            }
        }

        /// <summary>
        /// No-op in the base class; each shown override calls it first and then parses its INI
        /// section.
        /// </summary>
        public virtual void Init(CATSupplier supplier, CATSupplierOptions supplierOptions)
        {
        }

        public virtual void FillCATSupplier(CATSupplier supplier)
        {
            supplier.IsActive = IsActive;
        }

        /// <summary>
        /// Subclass overrides call this first, then read and replace Data, so the GUID and interval
        /// are set before the INI text.
        /// </summary>
        public virtual void FillCATSupplierOptions(CATSupplierOptions supplierOptions)
        {
            supplierOptions.SupplierGUID = Guid;
            supplierOptions.Interval = IntervalValue;
        }

        /// <summary>
        /// Doubles each single quote, for example "a'b" becomes "a''b"; null becomes an empty
        /// string.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Each group asset must carry a property called "Name", whose value becomes the group
        /// name.
        /// </summary>
        private static IEnumerable<string> GetUserGroups(IDSAssets groups)
        {
            var userGroups = new List<string>();
            for (var i = 0; i < groups.Count; i++)
            {
                userGroups.Add(groups[i].First(p => p.Name == "Name").Value);
            }
            return userGroups;
        }
    }
}

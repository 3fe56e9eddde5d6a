// Stand-in for the SDK's part catalog server: the supplier and options records live in memory for
// the life of the process, seeded from Seed.xml, and every read hands out copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Altium.Sdk.DxpAppServer.Web;

namespace Altium.Sdk.DxpAppServer.PartCatalog
{
    public class Seed
    {
        public List<CATSupplier> Suppliers { get; set; }
        public List<CATSupplierOptions> Options { get; set; }
        public List<IDSUser> Users { get; set; }
    }

    public static class PartCatalogServer
    {
        private static readonly object Sync = new object();
        internal static readonly Seed Seed = Load();

        private static Seed Load()
        {
            using (var stream = typeof(PartCatalogServer).Assembly.GetManifestResourceStream("Seed.xml"))
                return (Seed)new XmlSerializer(typeof(Seed)).Deserialize(stream);
        }

        public static CATSupplierList GetCAT_Suppliers(string filter)
        {
            return Select(new CATSupplierList(), Seed.Suppliers, filter);
        }

        public static CATSupplierOptionsList GetCAT_SupplierOptions(string filter)
        {
            return Select(new CATSupplierOptionsList(), Seed.Options, filter);
        }

        public static void UpdateCAT_Suppliers(CATSupplierList suppliers)
        {
            Store(Seed.Suppliers, suppliers, s => s.GUID);
        }

        public static void UpdateCAT_SupplierOptions(CATSupplierOptionsList options)
        {
            Store(Seed.Options, options, o => o.SupplierGUID);
        }

        public static void DeleteCAT_SupplierOptions(CATSupplierOptionsList options)
        {
            lock (Sync)
                foreach (var option in options)
                    Seed.Options.RemoveAll(o => o.SupplierGUID == option.SupplierGUID);
        }

        /// <summary>An empty filter gives every row; "Field='value'" (a doubled quote stands for one) the rows whose field equals the value.</summary>
        private static TList Select<TList, T>(TList result, List<T> rows, string filter) where TList : List<T>
        {
            var match = Regex.Match(filter ?? string.Empty, @"^\s*(\w+)\s*=\s*'((?:[^']|'')*)'\s*$");
            if (!string.IsNullOrEmpty(filter) && !match.Success)
                throw new ArgumentException("Unsupported filter: " + filter);
            var property = match.Success ? typeof(T).GetProperty(match.Groups[1].Value) : null;
            var value = match.Groups[2].Value.Replace("''", "'");
            lock (Sync)
                result.AddRange(rows.Where(r => property == null || Equals(property.GetValue(r, null), value)).Select(Copy));
            return result;
        }

        private static void Store<T>(List<T> rows, IEnumerable<T> items, Func<T, string> key)
        {
            lock (Sync)
                foreach (var item in items)
                {
                    rows.RemoveAll(r => key(r) == key(item));
                    rows.Add(Copy(item));
                }
        }

        private static T Copy<T>(T row)
        {
            return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row, null);
        }
    }
}

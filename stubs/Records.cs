// Stand-in for the SDK's record types: only the members that the application calls.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Altium.Sdk.DxpAppServer.PartCatalog
{
    public class CATSupplier
    {
        [XmlAttribute] public string GUID { get; set; }
        [XmlAttribute] public string HRID { get; set; }
        [XmlAttribute] public bool IsActive { get; set; }
    }

    public class CATSupplierOptions
    {
        [XmlAttribute] public string SupplierGUID { get; set; }
        [XmlAttribute] public int Interval { get; set; }
        [XmlAttribute] public string FileName { get; set; }
        public string Data { get; set; }
    }

    public class CATSupplierList : List<CATSupplier> { }

    public class CATSupplierOptionsList : List<CATSupplierOptions> { }
}

namespace Altium.Sdk.DxpAppServer
{
    public class IDSProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A list of assets (here the user's groups), each a list of properties.</summary>
    public class IDSAssets : List<List<IDSProperty>> { }
}

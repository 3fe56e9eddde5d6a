using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CatalogManagement.Classes
{
    /// <summary>The content of TME/TME.jsn: the countries TME sells to.</summary>
    [DataContract]
    public class TMECountries
    {
        [DataMember] public List<TMECountry> CountryList { get; set; }
    }

    /// <summary>A country with its default currency and the currencies it may use.</summary>
    [DataContract]
    public class TMECountry
    {
        [DataMember] public string CountryId { get; set; }
        [DataMember] public string Currency { get; set; }
        [DataMember] public List<string> CurrencyList { get; set; }
    }
}

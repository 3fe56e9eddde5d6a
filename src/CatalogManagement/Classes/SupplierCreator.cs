using CatalogManagement.ViewModel;

namespace CatalogManagement.Classes
{
    /// <summary>
    /// Gives the view model of a distributor by its fixed GUID; any other supplier is linked to a
    /// database and gets OdbcViewModel.
    /// </summary>
    public static class SupplierCreator
    {
        public static SuppliersViewModel FactoryMethod(string guid)
        {
            switch (guid)
            {
                case "2818FB63-DF21-49E4-AC38-76D7152D7085": return new AlliedViewModel();
                case "F44A044B-3770-459F-88CD-FEB99195D6A5": return new ArrowViewModel();
                case "69243EF3-6997-4755-A7BA-0B2366F5CC1E": return new DigiKeyViewModel();
                case "E55DCCBE-1A76-40AE-8057-22769B2A03C0": return new FarnellViewModel();
                case "2DD1EAEE-0262-4104-B079-B200C89BD5C3": return new NewarkViewModel();
                case "9885957C-8CC2-4842-95C7-A72FF537119A": return new MouserViewModel();
                case "474B992C-02CA-47DE-9A40-0A74F69071CF": return new TMEViewModel();
                default: return new OdbcViewModel();
            }
        }
    }
}

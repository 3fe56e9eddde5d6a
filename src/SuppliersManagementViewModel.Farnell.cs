/*
 * Uses the shared Farnell/Newark logic with the "Farnell" section and region filter.
 */
namespace CatalogManagement.ViewModel
{
    public class FarnellViewModel : FarnellNewarkViewModel
    {
        public FarnellViewModel()
        {
            BrandName = "Farnell";
        }
    }
}

/*
 * Uses the shared Farnell/Newark logic with the "Newark" section and region filter.
 */
namespace CatalogManagement.ViewModel
{
    public class NewarkViewModel : FarnellNewarkViewModel
    {
        public NewarkViewModel()
        {
            BrandName = "Newark";
        }
    }
}

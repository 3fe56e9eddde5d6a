/*
 * Registers at start-up a route of the form controller/action/id, defaulting to Suppliers/Index so
 * the bare root URL lands there, and SupplierModelBinder for SuppliersViewModel parameters.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CatalogManagement.Controllers;
using CatalogManagement.ViewModel;

namespace CatalogManagement
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Suppliers", action = "Index", id = UrlParameter.Optional });
            ModelBinders.Binders.Add(typeof(SuppliersViewModel), new SupplierModelBinder());
        }
    }
}

/*
 * Serves the supplier list page and saves one posted supplier row. SupplierModelBinder builds the
 * concrete view model from the posted Guid, so Save gets a brand-specific model. For an
 * OdbcViewModel, an uploaded file is first copied to a temporary path and its name recorded; the
 * model is saved only if validation passes.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using CatalogManagement.Classes;
using CatalogManagement.Models;
using CatalogManagement.ViewModel;

namespace CatalogManagement.Controllers
{
    public class SuppliersController : Controller
    {
        private readonly ISuppliersRepository repository = new SuppliersRepository();

        public ActionResult Index()
        {
            return View(SuppliersViewModel.Create(repository));
        }

        [HttpPost]
        public ActionResult Save(SuppliersViewModel model, HttpPostedFileBase file)
        {
            var odbc = model as OdbcViewModel;
            // The file is copied before the validity check, so it stays on disk even when the save
            // is skipped.
            if (odbc != null && file != null && file.ContentLength > 0)
            {
                odbc.TempFilePath = Path.GetTempFileName();
                file.SaveAs(odbc.TempFilePath);
                odbc.Filename = Path.GetFileName(file.FileName);
            }
            if (ModelState.IsValid)
            {
                SuppliersViewModel.Save(repository, model);
                return RedirectToAction("Index");
            }
            // The list shows the stored values again; only the validation messages are kept.
            foreach (var state in ModelState.Values)
                state.Value = null;
            return View("Index", SuppliersViewModel.Create(repository));
        }
    }

    /// <summary>
    /// Binds a posted row into the view model of the posted Guid's brand, so that the brand's own
    /// properties are bound too.
    /// </summary>
    public class SupplierModelBinder : DefaultModelBinder
    {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            // A missing Guid passes null, which falls to the factory's default OdbcViewModel.
            var guid = bindingContext.ValueProvider.GetValue("Guid");
            var model = SupplierCreator.FactoryMethod(guid == null ? null : guid.AttemptedValue);
            // Uses the concrete type's metadata so that type's own properties get bound.
            bindingContext.ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(() => model, model.GetType());
            return model;
        }
    }
}

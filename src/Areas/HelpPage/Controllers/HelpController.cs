/*
 * Reads the API descriptions from the global Web API configuration's ApiExplorer. The index lists
 * them sorted by relative path, and Api picks one by id.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Mvc;

namespace NordeFen.UnattendedWeighing.Web.API.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The help pages: every route of the service, and one route's method, path and parameters.
    /// </summary>
    public class HelpController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "API Help";
            return View(GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions.OrderBy(d => d.RelativePath).ToList());
        }

        public ActionResult Api(string apiId)
        {
            // Takes the first description whose GetFriendlyId() equals apiId. With no match the
            // action returns 404; otherwise the title is the HTTP method and the relative path
            // joined by a space.
            var description = GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions
                .FirstOrDefault(d => d.GetFriendlyId() == apiId);
            if (description == null)
                return HttpNotFound();
            ViewBag.Title = description.HttpMethod.Method + " " + description.RelativePath;
            return View(description);
        }
    }
}

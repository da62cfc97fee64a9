using System.Web.Http;
using System.Web.Http.Description;

namespace NordeFen.UnattendedWeighing.Web.API.Areas.HelpPage.App_Start
{
    public static class HelpPageConfig
    {
        /// <summary>
        /// The help pages read the routes from the Web API configuration's ApiExplorer.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.Services.Replace(typeof(IApiExplorer), new ApiExplorer(config));
        }
    }
}

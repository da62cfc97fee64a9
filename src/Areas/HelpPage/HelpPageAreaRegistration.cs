/*
 * Registers the HelpPage area with one conventional route and applies the help-page Web API
 * configuration.
 */
using System.Web.Http;
using System.Web.Mvc;
using NordeFen.UnattendedWeighing.Web.API.Areas.HelpPage.App_Start;

namespace NordeFen.UnattendedWeighing.Web.API.Areas.HelpPage
{
    public class HelpPageAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "HelpPage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The action defaults to Index and apiId is optional, so a bare "Help" URL reaches
            // Help/Index.
            context.MapRoute(
                "HelpPage_Default",
                "Help/{action}/{apiId}",
                new { controller = "Help", action = "Index", apiId = UrlParameter.Optional });

            // Runs during area registration, against the global Web API configuration.
            HelpPageConfig.Register(GlobalConfiguration.Configuration);
        }
    }
}

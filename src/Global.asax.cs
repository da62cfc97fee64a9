using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace NordeFen.UnattendedWeighing.Web.API
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // log4net is configured first so the rest of startup can log.
            log4net.Config.XmlConfigurator.Configure();
            // Web API runs first, so its api/... routes enter the route table before the MVC
            // default route.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            AreaRegistration.RegisterAllAreas();
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}

/*
 * Configures Web API's dependency resolver, a global token filter, the formatters and the routes.
 */
using System.Web.Http;
using JALNOVO.Common.Web;
using NordeFen.UnattendedWeighing.Logic.Command;
using NordeFen.UnattendedWeighing.Logic.Interface;

namespace NordeFen.UnattendedWeighing.Web.API
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            var resolver = new AutofacWebApiResolver(ContainerConfig.Build());
            config.DependencyResolver = resolver;
            // The filter checks each request's token through ISystemUserLogic. It fetches that
            // service from the same resolver at check time, not once at startup.
            config.Filters.Add(new TokenAuthorizeAttribute(token =>
                ((ISystemUserLogic)resolver.GetService(typeof(ISystemUserLogic))).VerificationToken(new VerificationCommand { Token = token })));
            config.Formatters.Remove(config.Formatters.XmlFormatter);

            // Attribute routes are mapped before the api/{controller}/{id} convention route.
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });
        }
    }
}

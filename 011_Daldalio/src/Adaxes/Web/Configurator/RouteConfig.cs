using System.Web.Mvc;
using System.Web.Routing;

namespace Daldalio.Adaxes.Web.Configurator
{
    /// <summary>
    /// Provides configuration of the application routes.
    /// </summary>
    public static class RouteConfig
    {
        /// <summary>
        /// Configures and registers routes for the application.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handlers such as WebResource.axd must bypass MVC routing, so this
            // ignore rule has to be registered before the default route.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // With both defaults, "/" resolves to Home/Index and "/Home" also resolves to Index;
            // no id segment is accepted.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}",
                defaults: new { controller = "Home", action = "Index" }
            );
        }
    }
}

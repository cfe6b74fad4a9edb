/*
 * Starts the application by building the Autofac container before Web API configuration runs.
 * Register needs the resolver that Initialize sets.
 */
using System.Web.Http;
using Daldalio.Adaxes.Web.Configurator.Configuration;

namespace Daldalio.Adaxes.Web.Configurator
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AutofacInitializer.Initialize();
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}

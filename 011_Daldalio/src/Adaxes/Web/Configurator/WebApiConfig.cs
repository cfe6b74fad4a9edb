/*
 * Configures the Configurator's Web API pipeline. It adds global validation and exception filters,
 * a chain of message handlers taken from the dependency resolver, controller setup, the shared
 * routes, fixed routes for this application and JSON-only serialization. It depends on
 * AutofacInitializer.Initialize having already set config.DependencyResolver, because the handlers
 * are resolved from it. Web API tries routes in the order they are added. The specific templates
 * therefore sit before the generic DefaultApi route.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Web.Http;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Configurator
{
    public static class WebApiConfig
    {
        /// <summary>
        /// This prefix is handed to RoutesRegistrar so the shared routes live under the same "api"
        /// segment as the routes below.
        /// </summary>
        private const string ConfigurationNamePrefix = "api";

        public static void Register(HttpConfiguration config)
        {
            // The null check comes first because the filters, handlers and routes below all
            // dereference config.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            // Added to config.Filters, these two filters apply to every action on every
            // controller, not only to those that carry the attributes.
            config.Filters.Add(new ValidateModelAttribute());
            config.Filters.Add(new ApiExceptionFilterAttribute());

            AddMessageHandlers(config);

            WebApiControllerInitializer.Register(config);

            // configure common routes
            RoutesRegistrar.RegisterCommonRoutes(config, ConfigurationNamePrefix);

            // Each fixed route has to be registered before DefaultApi. For example,
            // "api/configurations" would otherwise match api/{controller}/{action} with controller
            // "configurations" and no action, and would not reach
            // WebUIConfigurations.Configuration.
            config.Routes.MapHttpRoute(
                name: "ConfigurationTranslationsApi",
                routeTemplate: "api/configurations/translations",
                defaults: new
                {
                    controller = "WebUIConfigurations",
                    action = "Translation"
                });

            config.Routes.MapHttpRoute(
                name: "ConfigurationConfiguratorApi",
                routeTemplate: "api/configurations/configurator",
                defaults: new
                {
                    controller = "ConfiguratorSettings"
                });

            config.Routes.MapHttpRoute(
                name: "ConfigurationActionDuplicatesApi",
                routeTemplate: "api/configurations/hasAction",
                defaults: new
                {
                    controller = "WebUIConfigurations",
                    action = "HasAction"
                });

            config.Routes.MapHttpRoute(
                name: "ConfigurationsApi",
                routeTemplate: "api/configurations",
                defaults: new
                {
                    controller = "WebUIConfigurations",
                    action = "Configuration"
                });

            config.Routes.MapHttpRoute(
                name: "SamlCertificateApi",
                routeTemplate: "api/samlCertificate",
                defaults: new
                {
                    controller = "WebUIConfigurations",
                    action = "SamlCerificate"
                });

            // configurationId is optional. Both "api/builtInConfigurations" and
            // "api/builtInConfigurations/7" reach the BuiltInConfiguration action, with
            // configurationId absent in the first case and 7 in the second.
            config.Routes.MapHttpRoute(
                name: "BuiltInConfigurationsApi",
                routeTemplate: "api/builtInConfigurations/{configurationId}",
                defaults: new
                {
                    controller = "WebUIConfigurations",
                    action = "BuiltInConfiguration",
                    configurationId = RouteParameter.Optional
                });

            // Both id and action are required here. "api/reports/5/run" maps to the Reports
            // controller with id 5 and action run. A two-segment path such as "api/reports/list"
            // does not match this route and falls through to DefaultApi.
            config.Routes.MapHttpRoute(
                name: "ReportConfigurationApi",
                routeTemplate: "api/reports/{id}/{action}",
                defaults: new { controller = "Reports" });

            config.Routes.MapHttpRoute(
                name: "ProviderInfoApi",
                routeTemplate: "api/samlMetadata/extractProviderInfo",
                defaults: new
                {
                    controller = "SamlMetadata",
                    action = "ExtractProviderInfo"
                });

            config.Routes.MapHttpRoute(
                name: "MultifactorAuthenticationApi",
                routeTemplate: "api/multifactorAuthentication/isMultifactorEnabled",
                defaults: new
                {
                    controller = "MultifactorAuthentication",
                    action = "IsMultifactorEnabled"
                });

            config.Routes.MapHttpRoute(
                name: "DirectoryObjectsPropertiesApi",
                routeTemplate: "api/directoryObjects/photo/data",
                defaults: new
                {
                    controller = "Photo",
                    action = "Data"
                });

            // No action is given. The action on ExchangeQueriesBase is chosen from the HTTP
            // method, which is Web API's default when the route has no action.
            config.Routes.MapHttpRoute(
                name: "ExchangeMailboxStorages",
                routeTemplate: "api/exchangeQueries/mailboxStorages",
                defaults: new { controller = "ExchangeQueriesBase" });

            config.Routes.MapHttpRoute(
                name: "CustomCommandsApi",
                routeTemplate: "api/customCommands",
                defaults: new { controller = "CustomCommands" });

            // Default route
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}",
                defaults: new { action = RouteParameter.Optional });

            // With the XML formatter removed, content negotiation can no longer choose XML. A
            // client asking for application/xml receives JSON instead.
            MediaTypeFormatterCollection formatters = config.Formatters;
            formatters.Remove(formatters.XmlFormatter);

            // Configure serialization/deserialization settings.
            JsonConvertInitializer.Init(formatters.JsonFormatter.SerializerSettings, AddAppSpecificConverter);
            // This is set after JsonConvertInitializer.Init, so it overrides any NullValueHandling
            // that Init applies. Null properties are left out of every JSON response.
            formatters.JsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
        }

        private static void AddMessageHandlers(HttpConfiguration config)
        {
            // Web API runs message handlers in the order they are added, with the first as the
            // outermost. A request therefore passes through logging, then the default Adaxes
            // service setup, then the active configuration step and finally request state
            // initialization before it reaches a controller. Reordering these calls changes what
            // each handler sees.
            var logHandler = (LogRequestMessageHandler)config.DependencyResolver.GetService(typeof(LogRequestMessageHandler));
            config.MessageHandlers.Add(logHandler);

            var dafaultInitAdaxesServiceHandler = (DefaultInitAdaxesServiceMessageHandler)config.DependencyResolver.GetService(typeof(DefaultInitAdaxesServiceMessageHandler));
            config.MessageHandlers.Add(dafaultInitAdaxesServiceHandler);

            var initActiveConfigurationHandler = (InitActiveConfigurationMessageHandler)config.DependencyResolver.GetService(typeof(InitActiveConfigurationMessageHandler));
            config.MessageHandlers.Add(initActiveConfigurationHandler);

            var initRequestStateHandler = (InitRequestStateMessageHandler)config.DependencyResolver.GetService(typeof(InitRequestStateMessageHandler));
            config.MessageHandlers.Add(initRequestStateHandler);
        }

        private static void AddAppSpecificConverter(IList<JsonConverter> converters)
        {
            // Each converter is given a base type together with the concrete types listed for it.
            // The JSON formatter can then handle members declared as ListViewDataProviderParams or
            // DirectorySearchScopeDto using those listed types.
            converters.Add(new InheritedClassConverter<ListViewDataProviderParams>(typeof(DirectorySearchListViewDataProviderParams)));

            converters.Add(new InheritedClassConverter<DirectorySearchScopeDto>(typeof(EverywhereScopeDto), typeof(ChildObjectsScopeDto), typeof(AggregateScopeDto), typeof(DeletedObjectsScopeDto)));
        }
    }
}

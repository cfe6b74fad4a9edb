/*
 * Builds the Autofac container for the Configurator web application and installs it as the Web API
 * dependency resolver. It takes registrations from the core and infrastructure modules, from this
 * assembly's attributes and from ServicesRegistrar, and then adds the Configurator's own
 * configuration services. Order matters here. In Autofac the last registration of a service wins
 * for single resolutions, and the container must be built and set as the resolver before
 * WebApiConfig.Register resolves message handlers from it. The IAdaxesService is not in the root
 * container. It is added to each request's lifetime scope through RegisterRequestSpecificServices.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Autofac.Integration.WebApi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Configurator.AccessControl;
using Daldalio.Adaxes.Web.Configurator.Configuration;
using Daldalio.Adaxes.Web.Configurator.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Configurator.Utils.Translations;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System.Reflection;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Configurator
{
    /// <summary>
    /// Initializes IoC container (Autofac) via register dependencies.
    /// </summary>
    public static class AutofacInitializer
    {
        /// <summary>
        /// Initializes IoC container and sets the dependency resolver.
        /// </summary>
        public static void Initialize()
        {
            var builder = new ContainerBuilder();

            builder.RegisterModule<CoreModule>();
            builder.RegisterModule<InfrastructureModule>();

            Assembly thisAssembly = typeof(AutofacInitializer).Assembly;
            builder.RegisterServicesViaAttributes(thisAssembly);

            // registrations for not owned modules
            ServicesRegistrar.RegisterServices(builder);

            // This call comes after the modules, the attribute scan and ServicesRegistrar. Any
            // interface it registers again therefore takes precedence for single resolutions over
            // those earlier registrations. Moving the call earlier would reverse that.
            RegisterConfigurationServices(builder);

            // register Web API controllers from all assemblies
            foreach (Assembly assembly in new Assembly[] { Assembly.GetExecutingAssembly(), Assembly.GetAssembly(typeof(ServicesRegistrar)) })
            {
                // Assembly.GetExecutingAssembly() here is the same assembly as thisAssembly.
                // Controllers are therefore scanned from this assembly and from the assembly that
                // holds ServicesRegistrar.
                builder.RegisterApiControllers(assembly);
            }

            // enable action filters to have property injection
            builder.RegisterWebApiFilterProvider(GlobalConfiguration.Configuration);

            // After Build no further registrations can be added to the root container. Later
            // additions happen only per request scope, through the delegate passed below.
            IContainer container = builder.Build();
            // The second argument runs each time the resolver creates a request lifetime scope.
            // Services registered there exist only inside that request's scope.
            GlobalConfiguration.Configuration.DependencyResolver = new AutofacWebApiDependencyResolver(container, RegisterRequestSpecificServices);

            // we need to call this here because we need to make sure that the container is built first
            container.Resolve<IConfigurationCacheResetterProvider>().InitClient();
        }

        /// <summary>
        /// Registers the request specific services.
        /// </summary>
        /// <param name="containerBuilder">The container builder.</param>
        private static void RegisterRequestSpecificServices(ContainerBuilder containerBuilder)
        {
            // The delegate reads HttpRequestState inside the request scope. So IAdaxesService is
            // whatever that state holds at the moment of resolution, not a value fixed at startup.
            containerBuilder.Register<IAdaxesService>(ctx => ctx.Resolve<HttpRequestState>().AdaxesService);
        }

        /// <summary>
        /// Registers the server configuration specific components.
        /// </summary>
        /// <param name="containerBuilder">The container builder.</param>
        private static void RegisterConfigurationServices(ContainerBuilder containerBuilder)
        {
            // This is registered as its concrete type, not an interface. That is why the factory
            // below resolves ConfiguratorTranslationProvider directly.
            containerBuilder.RegisterType<ConfiguratorTranslationProvider>().SingleInstance();

            containerBuilder.Register(ctx => new WebUIConfiguratorSettingsProvider(ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
                .As<IWebUIConfiguratorSettingsProvider>()
                .SingleInstance();

            // As a singleton, this provider keeps the translation provider, settings provider and
            // logger it resolves on first use for the application's lifetime.
            containerBuilder.Register(ctx => new ConfiguratorActiveConfigurationProvider(
                ctx.Resolve<ConfiguratorTranslationProvider>(),
                ctx.Resolve<IWebUIConfiguratorSettingsProvider>(),
                ctx.Resolve<ILogger>()))
                .As<IActiveConfigurationProvider>()
                .SingleInstance();

            containerBuilder.RegisterType<WebUIConfigurationAvailabilityChecker>().As<IWebUIConfigurationAvailabilityChecker>();

            // This is the same single instance on which Initialize calls InitClient once the
            // container is built. Every later resolution gets that already initialized client.
            containerBuilder.Register(ctx => new ConfigurationCacheResetterProvider(ctx.Resolve<ILogger>()))
                .As<IConfigurationCacheResetterProvider>()
                .SingleInstance();

            // The five IWebUIConfigurationSnapshotModifier registrations are resolved together as
            // an IEnumerable, in registration order: operation settings, custom commands,
            // mouseover popup, report info, view properties. Only the first and last are
            // singletons. The other three are created anew on each resolution.
            containerBuilder.RegisterType<OperationSettingsModifier>()
                .As<IWebUIConfigurationSnapshotModifier>()
                .SingleInstance();

            containerBuilder.Register(ctx => new CustomCommandOperationModifier(ctx.Resolve<IAdaxesConfigurationQueries>(), ctx.Resolve<ILogger>(), true))
                .As<IWebUIConfigurationSnapshotModifier>();

            containerBuilder.RegisterType<MouseoverPopupSettingsModifier>()
                .As<IWebUIConfigurationSnapshotModifier>();

            containerBuilder.Register(ctx => new ReportInfoConfigurationModifier(false, ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
                .As<IWebUIConfigurationSnapshotModifier>();

            containerBuilder.RegisterType<ViewPropertiesModifier>()
                .As<IWebUIConfigurationSnapshotModifier>()
                .SingleInstance();


            // This provider has no SingleInstance. Each resolution builds a new provider and
            // resolves the modifier sequence again, which also creates new instances of the
            // non-singleton modifiers.
            containerBuilder.Register(ctx => new ConfiguratorWebUIConfigurationProvider(
                ctx.Resolve<NoCredentialDirectoryObjectProvider>(),
                ctx.Resolve<IEnumerable<IWebUIConfigurationSnapshotModifier>>(),
                ctx.Resolve<IWebUIConfigurationProviderCache>(),
                TimeSpan.Zero,
                ctx.Resolve<IWebUIConfiguratorSettingsProvider>(),
                ctx.Resolve<IEmbeddedTranslationProvider>()))
                .As<IWebUIConfigurationProvider>();

            containerBuilder.RegisterType<ConfiguratorConfigurationRestrictorProvider>()
                .As<IConfigurationRestrictorProvider>()
                .SingleInstance();
        }
    }
}

/*
 * Registers the application's services in an Autofac container, reached through RegisterServices.
 * Attribute-marked types of this assembly are registered first, then the core, configuration,
 * access-control and utility groups add explicit registrations. Several of these read per-request
 * data from the request state, which the middleware fills in: InitAdaxesServiceMiddlewareBase pins
 * the selected service and InitActiveConfigurationMiddleware sets the active configuration.
 * Objects resolved from these registrations therefore depend on the request scope they are
 * resolved in, except for the single instances, which are created once for the whole application.
 */
namespace Daldalio.Adaxes.Web.Common
{
    using System;
    using System.Globalization;
    using Autofac;
    using Daldalio.Adaxes.Web.Core.AccessControl;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Localization;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Interop.Adsi;
    using SystemAdsi = Adsi;
    using Configuration.Settings;
    using Configuration;
    using ApplicationSettings;
    using AccessControl;
    using Common.Utils;
    using Daldalio.Adaxes.Web.Core.ListView.State;
    using Daldalio.Adaxes.Web.Core.Common.Settings;
    using Daldalio.Adaxes.Utils.Mime;

    public static class ServicesRegistrar
    {
        public static void RegisterServices(ContainerBuilder containerBuilder)
        {
            if (containerBuilder == null)
            {
                throw new ArgumentNullException("containerBuilder");
            }

            // This runs before the explicit registrations below. For a service registered both
            // ways, Autofac uses the last registration as the default, so the explicit one wins.
            containerBuilder.RegisterServicesViaAttributes(typeof(ServicesRegistrar).Assembly);

            RegisterCoreServices(containerBuilder);
            RegisterConfigurationServices(containerBuilder);
            RegisterAccessControlServices(containerBuilder);
            RegisterUtilsServices(containerBuilder);
        }

        private static void RegisterCoreServices(ContainerBuilder containerBuilder)
        {
            // No lifetime is given, so the provider's Current settings are read again on every
            // resolution.
            containerBuilder.Register(c => c.Resolve<IAppSettingsProvider>().Current);

            containerBuilder.Register(c =>
            {
                IAdmNamespace namespaceObject = new SystemAdsi.AdmNamespace();
                // A missing configuration set id is written as Guid.Empty in the hyphenated "D"
                // format. Because the namespace is a single instance, the settings are read only
                // at its first resolution.
                namespaceObject.DefaultConfigurationSet =
                    (c.Resolve<AppSettings>().AdaxesConfigurationSetId ?? Guid.Empty).ToString("D", CultureInfo.InvariantCulture);
                return namespaceObject;
            }).As<IAdmNamespace>().SingleInstance();

            // Returns the service pinned on the request state when there is one. If no request
            // state resolves, or it holds no service, the nearest available service from the
            // provider is used.
            containerBuilder.Register(ctx =>
                {
                    HttpRequestState requestState;
                    if (ctx.TryResolve(out requestState) && requestState.AdaxesService != null)
                    {
                        return requestState.AdaxesService;
                    }

                    return ctx.Resolve<IAdaxesServiceProvider>().GetNearestAvailableService(GetNearestServiceOptions.None);
                });

            // There is one object per lifetime scope, exposed under both types. The middleware
            // writes through HttpRequestState and readers of AppHttpRequestState see the same
            // values.
            containerBuilder.RegisterType<AppHttpRequestState>().AsSelf().As<HttpRequestState>().InstancePerLifetimeScope();

            // The applicationName argument is the configuration Id in "N" format (32 hex digits,
            // no hyphens) for a WebInterfaceConfiguration, and its Name for any other
            // configuration.
            containerBuilder.RegisterType<ListViewStateProvider>().WithParameter(
                (paramInfo, context) => StringComparer.Ordinal.Equals(paramInfo.Name, "applicationName"),
                (paramInfo, context) =>
                {
                    var config = context.Resolve<WebInterfaceConfigurationBase>();
                    return config is WebInterfaceConfiguration
                               ? ((WebInterfaceConfiguration)config).Id.ToString("N", CultureInfo.InvariantCulture)
                               : config.Name;
                }).As<IListViewStateProvider>();

            // IAdaxesServiceProviderBase forwards to the IAdaxesServiceProvider registration, so
            // both resolve the same provider.
            containerBuilder.Register(ctx => ctx.Resolve<IAdaxesServiceProvider>()).As<IAdaxesServiceProviderBase>();
        }

        private static void RegisterConfigurationServices(ContainerBuilder containerBuilder)
        {
            // The active configuration can be null when initialization was skipped or nothing
            // matched. Autofac rejects a null result from a delegate with
            // DependencyResolutionException, and the IResourceProvider registration relies on
            // that.
            containerBuilder.Register(ctx => ctx.Resolve<AppHttpRequestState>().ActiveConfiguration);

            containerBuilder.Register(ctx => 
            {
                var hostAppOperationsSettingsProvider = ctx.Resolve<IHostAppOperationsSettingsProvider>();
                var activeConfiguration = ctx.Resolve<WebInterfaceConfigurationBase>();
                return hostAppOperationsSettingsProvider.GetHostAppOperationsSettings(activeConfiguration);
            }).As<IHostAppOperationsSettings>();
        }

        private static void RegisterAccessControlServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<AuthenticationUtils>().As<IAuthenticationUtils>();
            containerBuilder.RegisterType<AppUserPrincipalFactory>().As<IUserPrincipalFactory>();
            containerBuilder.RegisterType<DigitalSignatureVerificator>().As<IDigitalSignatureVerificator>();
            containerBuilder.RegisterType<Impersonator>().As<IImpersonator>();
            // Asks the provider again on each resolution; the result is not cached.
            containerBuilder.Register(ctx => ctx.Resolve<IAuthenticatedUserInfoProvider>().GetAuthUserInfo());
        }

        private static void RegisterUtilsServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<WebUIEmbeddedTranslationProvider>().As<IEmbeddedTranslationProvider>().SingleInstance();

            containerBuilder.Register(ctx =>
                {
                    // When the active configuration cannot be resolved, for example when it is
                    // null, the embedded translations are used instead.
                    try
                    {
                        return ctx.Resolve<WebInterfaceConfigurationBase>().Translations;
                    }
                    catch (Autofac.Core.DependencyResolutionException)
                    {
                        return ctx.Resolve<IEmbeddedTranslationProvider>().GetEmbeddedTranslations();
                    }
                })
                .As<IResourceProvider>();

            containerBuilder.RegisterType<MimeParser>().As<IMimeParser>();

            // A single random source is shared by the whole application.
            containerBuilder.RegisterType<RandomImpl>().As<IRandom>().SingleInstance();
            containerBuilder.RegisterType<Delayer>().As<IDelayer>();

            // Carries the request's culture and client time zone to the work that list views and
            // exports run later.
            containerBuilder.Register(ctx => new LocalizationContextInitializer(
                    ctx.Resolve<HttpRequestState>().TimeZoneInfo,
                    CultureInfo.CurrentCulture,
                    ctx.Resolve<ITimeZoneInfoProvider>(),
                    ctx.Resolve<IResourceProvider>()))
                .As<ILocalizationContextInitializer>();

            // One storage for the whole application: the scopes of searches, list view data
            // sources and report jobs are reached again by later requests through it.
            containerBuilder.Register(ctx => new Core.CrossRequestScopeStorage(
                    ctx.Resolve<Daldalio.Adaxes.Utils.ITimerFactory>(),
                    TimeSpan.FromMinutes(1),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger>(),
                    TimeSpan.FromMinutes(20)))
                .As<ICrossRequestScopeStorage>()
                .SingleInstance();
            // A single cache is shared by the whole application, driven by a one-minute timer from
            // the timer factory.
            containerBuilder.Register(ctx => new Daldalio.Adaxes.Web.Core.Directory.Exchange.ExchangeMailParametersCache(
                    ctx.Resolve<Daldalio.Adaxes.Utils.ITimerFactory>(),
                    TimeSpan.FromMinutes(1),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger>()))
                .As<Daldalio.Adaxes.Web.Core.Directory.Exchange.IExchangePropertiesCache>()
                .SingleInstance();
        }
    }
}

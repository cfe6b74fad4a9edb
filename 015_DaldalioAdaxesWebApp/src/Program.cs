/*
 * Builds and runs the web host. The environment is fixed to Production, and an optional,
 * reloadable appsettings.xml is layered onto configuration with its "adaxes.web.ui" section bound
 * to AppSettings. BuildApp receives a callback that fills an options object with the JSON
 * serializer converters and derived-type mappings, the middleware types for service
 * initialization, active configuration and the index page, Autofac modules and part assemblies,
 * container registrations and supported cultures. The container registrations add one search
 * handler per scope DTO, and the modifiers that the web UI configuration provider receives as a
 * collection. Run blocks until the host shuts down.
 */
using Autofac;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.App.Utils.Json;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.ApplicationSettings;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using Daldalio.Adaxes.Web.Infrastructure;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System.Globalization;

namespace Daldalio.Adaxes.Web.App;

public class Program
{
    private static void Main(string[] args)
    {
        // The environment name is set in code here rather than left to the builder's default
        // lookup.
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = Environments.Production });

        // Added after the builder's default sources, so keys in this file override theirs. A
        // missing file is not an error, and edits to it are picked up while running.
        builder.Configuration.AddXmlFile("appsettings.xml", optional: true, reloadOnChange: true);

        var appSettingsSection = builder.Configuration.GetSection("adaxes.web.ui");

        builder.Services.Configure<AppSettings>(appSettingsSection);

        var app = builder.BuildApp(options =>
        {
            // RestApiDirectoryPropertyCollectionJsonConverter in this list is what maps
            // DirectoryPropertyCollection to and from a JSON object of value arrays.
            options.JsonSerializer.Converters = new List<System.Text.Json.Serialization.JsonConverter>
            {
                new DirectoryPropertyModificationJsonConverter(),
                new EnumJsonConverterFactory(),
                new RestApiDirectoryPropertyCollectionJsonConverter()
            }.ToArray();
            // The six scope DTOs listed for DirectorySearchScopeDto match the six handlers
            // registered in ConfigureContainer below. Adding a scope therefore needs an entry in
            // both places.
            options.JsonSerializer
                .AddDerivedTypes(typeof(DirectorySearchScopeDto),
                    new[]
                    {
                        typeof(BasketScopeDto),
                        typeof(BusinessUnitMembersScopeDto),
                        typeof(GroupMembersScopeDto),
                        typeof(MyDepartmentScopeDto),
                        typeof(MyManagedObjectsScopeDto),
                        typeof(MyTeamScopeDto)
                    },
                    false)
                .AddDerivedTypes(typeof(ReportInfoDto), new[] { typeof(AppReportInfo) }, true)
                .AddDerivedTypes(typeof(DirectoryObjectDto), new[] { typeof(ScheduledReportDto) }, true);
            options.InitAdaxesServiceMiddlewareType = typeof(RestApiInitAdaxesServiceMiddleware);
            options.InitActiveConfigurationMiddlewareType = typeof(InitActiveConfigurationMiddleware);
            options.AutofacModules.Add(new InfrastructureModule());
            options.AppPartAssemblies.Add(typeof(ServicesRegistrar).Assembly);
            options.IndexMiddlewareType = typeof(IndexMiddleware);
            options.ConfigureContainer = containerBuilder =>
            {
                ServicesRegistrar.RegisterServices(containerBuilder);
                // None of these handlers is marked SingleInstance, so Autofac creates a new one
                // per resolve. Resolving IEnumerable<IDirectorySearchScopeHandler> yields all six.
                containerBuilder.RegisterType<DirectorySearchScopeHandler<BasketScopeDto, BasketScopeDirectorySearcherBuilder>>()
                    .As<IDirectorySearchScopeHandler>();
                containerBuilder.RegisterType<DirectorySearchScopeHandler<GroupMembersScopeDto, GroupMembersScopeDirectorySearcherBuilder>>()
                    .As<IDirectorySearchScopeHandler>();
                containerBuilder.RegisterType<DirectorySearchScopeHandler<BusinessUnitMembersScopeDto, BusinessUnitMembersScopeDirectorySearcherBuilder>>()
                    .As<IDirectorySearchScopeHandler>();
                containerBuilder.RegisterType<DirectorySearchScopeHandler<MyTeamScopeDto, MyTeamScopeDirectorySearcherBuilder>>()
                    .As<IDirectorySearchScopeHandler>();
                containerBuilder.RegisterType<DirectorySearchScopeHandler<MyDepartmentScopeDto, MyDepartmentScopeDirectorySearcherBuilder>>()
                    .As<IDirectorySearchScopeHandler>();
                containerBuilder.RegisterType<DirectorySearchScopeHandler<MyManagedObjectsScopeDto, MyManagedObjectsScopeDirectorySearcherBuilder>>()
                    .As<IDirectorySearchScopeHandler>();

                // The provider receives every registered IWebUIConfigurationModifier through
                // IEnumerable. Autofac supplies them in registration order, so moving a
                // registration below can change the order the modifiers are handed over.
                containerBuilder.Register(ctx => new WebUIConfigurationProvider(
                    ctx.Resolve<NoCredentialDirectoryObjectProvider>(),
                    ctx.Resolve<IEnumerable<IWebUIConfigurationModifier>>(),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Localization.IEmbeddedTranslationProvider>(),
                    ctx.Resolve<IWebUIConfigurationProviderCache>(),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger>(),
                    TimeSpan.FromSeconds(5)))
                    .As<IWebUIConfigurationProvider>();

                // App specific config modifiers
                containerBuilder.RegisterType<SetDefaultUserNameDomainModifier>()
                    .As<IWebUIConfigurationModifier>();
                // SingleInstance makes this modifier one shared object for the container's
                // lifetime, unlike the modifiers registered without it, which are created per
                // resolve.
                containerBuilder.Register(ctx => new UseCommonSignInSettingsModifier(
                    ctx.Resolve<NoCredentialDirectoryObjectProvider>(),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger>()))
                    .As<IWebUIConfigurationModifier>()
                    .SingleInstance();

                containerBuilder.RegisterType<BrowsingFilterModifier>()
                    .As<IWebUIConfigurationModifier>();
                // Also a single shared instance, so any state it keeps is shared across every use.
                containerBuilder.RegisterType<AppNormalizeFormsAndViewsModifier>()
                    .As<IWebUIConfigurationModifier>()
                    .SingleInstance();
                containerBuilder.Register(ctx => new AppNormalizeActionsAndOperationsModifier(
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Directory.ResetMfa.IResetMfaQueries>(),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.AdaxesConfiguration.IAdaxesConfigurationQueries>(),
                    ctx.Resolve<Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger>()))
                    .As<IWebUIConfigurationModifier>();
                containerBuilder.RegisterType<MouseoverPopupSettingsModifier>()
                    .As<IWebUIConfigurationModifier>();
                containerBuilder.Register(ctx => new ReportInfoConfigurationModifier(
                    true,
                    ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
                    .As<IWebUIConfigurationModifier>();
                containerBuilder.RegisterType<NormalizeColumnsSettingsModifier>()
                    .As<IWebUIConfigurationModifier>();
                containerBuilder.RegisterType<QuickSelectFilterSettingsModifier>()
                    .As<IWebUIConfigurationModifier>();

                // DI services
                containerBuilder.Register(ctx => UserImagePropertySettings.LoadFrom(ctx.Resolve<WebInterfaceConfigurationBase>()))
                    .As<UserImagePropertySettings>();
            };

            // Neutral cultures are language-only ones such as "en" or "de", without
            // region-specific variants like "en-US".
            options.SupportedCultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
        });

        app.Run();
    }
}

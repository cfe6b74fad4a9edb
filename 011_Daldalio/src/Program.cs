using System;
using System.Collections.Generic;

using Autofac;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.ApplicationSettings;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Configurator.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure;
using Daldalio.Adaxes.Web.Infrastructure.Common;

public class Program
{
  private static void Main(string[] args)
  {
    // The environment name is fixed to Production here, so an environment variable or launch
    // profile cannot switch it to Development.
    var builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = Environments.Production });
    // The XML file is optional and reloaded on change; if it is missing, the adaxes.web.ui section
    // is empty and AppSettings keeps its defaults.
    builder.Configuration.AddXmlFile("appsettings.xml", optional: true, reloadOnChange: true);
    var webUISection = builder.Configuration.GetSection("adaxes.web.ui");
    builder.Services.Configure<AppSettings>(webUISection);

    var app = builder.BuildApp(options =>
    {
      options.InitAdaxesServiceMiddlewareType = typeof(DefaultInitAdaxesServiceMiddleware);
      options.InitActiveConfigurationMiddlewareType = typeof(InitActiveConfigurationMiddleware);

      options.AutofacModules.Add(new InfrastructureModule());

      //ActionModelAttachmentConvention depends on routes, which are defined in Common assembly
      options.AppPartAssemblies.Add(typeof(ServicesRegistrar).Assembly);

      // Shared registrations run before this app's own. With Autofac, the last registration of a
      // service wins when a single instance is resolved, so entries in RegisterServices take
      // precedence.
      options.ConfigureContainer = (containerBuilder) =>
      {
        //registration should not depends on ASP.NET types etc
        ServicesRegistrar.RegisterServices(containerBuilder);

        RegisterServices(containerBuilder);
      };

      options.UseDefaultFiles = true;
    });
    app.Run();
  }

  /// <summary>
  /// Registers the configurator settings provider, the configuration modifiers and the
  /// configuration provider that consumes them.
  /// </summary>
  internal static void RegisterServices(ContainerBuilder containerBuilder)
  {
    containerBuilder.Register(ctx => new WebUIConfiguratorSettingsProvider(ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
      .As<IWebUIConfiguratorSettingsProvider>().SingleInstance();


    // Every modifier is registered as IWebUIConfigurationModifier so that the provider below
    // receives all of them together as one IEnumerable.
    containerBuilder.Register(ctx => new NormalizeActionsAndOperationsModifier(ctx.Resolve<IAdaxesConfigurationQueries>(), ctx.Resolve<ILogger>()))
      .As<IWebUIConfigurationModifier>();
    containerBuilder.RegisterType<MouseoverPopupSettingsModifier>()
      .As<IWebUIConfigurationModifier>();
    // fetchForEnabledOnly is false, so report information is attached to disabled configurations
    // and items too; it is read through the no-credential object provider.
    containerBuilder.Register(ctx => new ReportInfoConfigurationModifier(fetchForEnabledOnly: false, ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
      .As<IWebUIConfigurationModifier>();

    //it has been initialized during registration of 'DefaultInitAdaxesServiceMiddleware' type, but explicit modifiers should also use same version
    // to not read same configurations new version multiple times
    containerBuilder.Register(ctx => new NormalizeFormsAndViewsModifier(NormalizeFormsAndViewsOptions.None, ctx.Resolve<IAdaxesServiceProvider>(), ctx.Resolve<ILogger>()))
      .As<IWebUIConfigurationModifier>().SingleInstance();

    // This has no SingleInstance, so a new provider is built on each resolve. It shares the
    // singleton settings provider and the cache passed in.
    containerBuilder.Register(ctx => new ConfiguratorWebUIConfigurationProvider(ctx.Resolve<NoCredentialDirectoryObjectProvider>(), ctx.Resolve<IEnumerable<IWebUIConfigurationModifier>>(), ctx.Resolve<IEmbeddedTranslationProvider>()
      , ctx.Resolve<IWebUIConfigurationProviderCache>(), ctx.Resolve<ILogger>(), TimeSpan.Zero, ctx.Resolve<IWebUIConfiguratorSettingsProvider>()))
      .As<IWebUIConfigurationProvider>()
      ;

    // The user picture settings of the active configuration, which the create and modify
    // operations take.
    containerBuilder.Register(ctx => Daldalio.Adaxes.Web.Core.Directory.UserImagePropertySettings.LoadFrom(
        ctx.Resolve<Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfigurationBase>()))
      .As<Daldalio.Adaxes.Web.Core.Directory.UserImagePropertySettings>();
  }
}

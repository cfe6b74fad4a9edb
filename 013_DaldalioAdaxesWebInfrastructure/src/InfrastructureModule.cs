/*
 * Registers this assembly's services with an Autofac container: first every type the attribute
 * scan of the assembly finds, then hand-written registrations for service access, directory search
 * and schema, utilities and report list items. Several registrations are lambdas that run at
 * resolve time. They pull the current IAdaxesService or HttpRequestState out of the resolving
 * scope, so the object they return depends on the scope it is resolved from. Load rejects a null
 * builder before registering anything.
 */
using System;
using Autofac;
using Daldalio.Adaxes.Adsi;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Service.RemoteExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Directory.Search;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure;

public class InfrastructureModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        if (builder == null)
        {
            throw new ArgumentNullException(nameof(builder));
        }

        base.Load(builder);

        // The attribute scan runs before the explicit registrations below. In Autofac the last
        // registration for a service is the default, so for any service registered both ways the
        // explicit one wins.
        builder.RegisterServicesViaAttributes(GetType().Assembly);

        AddCommonRegistrations(builder);

        AddDirectoryRegistrations(builder);

        AddUtilsRegistrations(builder);

        AddReportsRegistrations(builder);
    }

    private static void AddCommonRegistrations(ContainerBuilder builder)
    {
        // No lifetime is given for most other registrations here, so each resolve gets a new
        // instance; this one namespace object is created on first resolve and shared for the
        // container's life.
        builder.Register(_ => new AdmNamespace())
            .As<IAdmNamespace>()
            .SingleInstance();
        builder.RegisterType<AdsiAdapterContext>();
        // Unwraps the raw IAdmService behind the resolved IAdaxesService. The cast throws at
        // resolve time if that implementation does not expose IRawAdapteeProvider<IAdmService>.
        builder.Register(ctx => ((IRawAdapteeProvider<IAdmService>)ctx.Resolve<IAdaxesService>()).Adaptee);
        builder.Register(ctx =>
            {
                // Resolves through the registration above, so the raw service must also implement
                // IAdmServiceObjectProvider. The scope must be able to supply HttpRequestState;
                // with no signed-in principal the factory gets a null logon session.
                var admServiceObjectProvider = (IAdmServiceObjectProvider)ctx.Resolve<IAdmService>();
                var requestState = ctx.Resolve<HttpRequestState>();

                return new ServiceApiProxyFactory(admServiceObjectProvider, requestState.Principal?.LogonSession);
            })
            .As<IServiceApiProxyFactory>();
        builder.RegisterType<Daldalio.Adaxes.Service.AdaxesServiceConfiguration>().As<Daldalio.Adaxes.Service.IAdaxesServiceConfiguration>();

        builder.Register<IDirectoryObjectProvider>(ctx =>
            {
                HttpRequestState? requestState;
                // TryResolve lets scopes without request state still resolve a provider. Both that
                // case and a request with no principal fall back to the no-credential provider.
                return ctx.TryResolve(out requestState) && requestState.Principal != null
                    ? ctx.Resolve<RequestDirectoryObjectProvider>()
                    : ctx.Resolve<NoCredentialDirectoryObjectProvider>();
            });
    }

    private static void AddDirectoryRegistrations(ContainerBuilder builder)
    {
        // The container never disposes these iterators, so whoever resolves one must dispose it.
        builder.RegisterType<DirectorySearchResultIterator>()
            .As<IDirectorySearchResultIterator>()
            .ExternallyOwned();

        // Both schema interfaces are cast from the same Schema object, and each cast fails at
        // resolve time if Schema lacks that interface.
        builder.Register(ctx => (IServiceDirectorySchema)ctx.Resolve<IAdaxesService>().Schema);
        builder.Register(ctx => (Daldalio.Adaxes.Directory.ServerInfo.INtdsServiceSchema)ctx.Resolve<IAdaxesService>().Schema);
    }

    private static void AddUtilsRegistrations(ContainerBuilder builder)
    {
        builder.RegisterType<LoggerService>().SingleInstance();
        // ILogger resolves to the single LoggerService instance, so every ILogger consumer shares
        // one logger.
        builder.Register(ctx => ctx.Resolve<LoggerService>()).As<ILogger>();
        builder.RegisterType<EnvironmentUtils>().As<IEnvironmentUtils>();
        builder.RegisterType<WebServerVersion>().As<IWebServerVersion>().SingleInstance();
        builder.RegisterType<TimerFactory>().As<ITimerFactory>().SingleInstance();
    }

    private static void AddReportsRegistrations(ContainerBuilder builder)
    {
        builder.Register(ctx =>
        {
            var creator = ctx.Resolve<ListItemsViaHolderCreator>();
            // The delegate casts each report result to IGenerateReportResultInternal when it is
            // invoked, not at registration, and passes null as the creator's second argument.
            return new ListItemsViaReportResult(reportResult =>
                creator(((IGenerateReportResultInternal)reportResult).ListItemsHolder, null));
        });
    }
}

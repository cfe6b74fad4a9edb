/*
 * Builds the application's Autofac container and installs it as the dependency resolver for both
 * MVC and Web API. Initialize registers shared modules, attribute-marked services and services
 * from ServicesRegistrar first. It then calls a private helper for each feature area, registers
 * controllers, and adds explicit factories for three controllers whose constructors need specific
 * provider types. After Build, the container is handed to MVC and to Web API; the Web API resolver
 * also gets a per-request hook that exposes the request's IAdaxesService. In server mode the
 * configuration cache resetter provider is then started. Several storages are singletons that
 * receive a timer factory and a fixed time span.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Mvc;
using Autofac;
using Autofac.Integration.Mvc;
using Autofac.Integration.WebApi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.AccessControl;
using Daldalio.Adaxes.Web.App.ApprovalRequests;
using Daldalio.Adaxes.Web.App.Basket;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Configuration.Controllers;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.ListView.Membership.GroupMembers;
using Daldalio.Adaxes.Web.App.Directory.ListView.Membership.ParentGroups;
using Daldalio.Adaxes.Web.App.Directory.Search.Dto;
using Daldalio.Adaxes.Web.App.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.App.Favorites;
using Daldalio.Adaxes.Web.App.PasswordSelfService;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.App.ScheduleReports;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Directory.Controllers;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure;
using Daldalio.Adaxes.Web.Infrastructure.Common;

#endregion

namespace Daldalio.Adaxes.Web.App
{
	/// <summary>
	/// Static entry point holding the whole registration sequence; it keeps no state of its own
	/// besides what it writes into the global MVC and Web API resolvers.
	/// </summary>
	public static class AutofacInitializer
	{
		/// <summary>
		/// Each call builds a new container and replaces both global resolvers, so the returned
		/// container is the one every later resolution uses.
		/// </summary>
		public static IContainer Initialize()
		{
			ContainerBuilder containerBuilder = new ContainerBuilder();

			// For the same service Autofac uses the last registration as the default, so anything
			// registered below can take precedence over these modules' registrations.
			containerBuilder.RegisterModule<CoreModule>();
			containerBuilder.RegisterModule<InfrastructureModule>();

			// Scans only this assembly for services that declare their registration through
			// attributes.
			containerBuilder.RegisterServicesViaAttributes(typeof(AutofacInitializer).Assembly);
			ServicesRegistrar.RegisterServices(containerBuilder);

			RegisterAccessControlServices(containerBuilder);
			RegisterBasketServices(containerBuilder);
			RegisterDirectoryServices(containerBuilder);
			RegisterConfigurationServices(containerBuilder);
			RegisterApprovalRequestsServices(containerBuilder);
			RegisterSelfPasswordResetServices(containerBuilder);
			RegisterReportServices(containerBuilder);
			RegisterScheduledReportsServices(containerBuilder);
			RegisterFavoritesServices(containerBuilder);

			// Lambda registrations for specific controllers come later in this method, so they
			// become the defaults over these scanned registrations.
			containerBuilder.RegisterControllers(Assembly.GetExecutingAssembly());

			// Web API controllers come from two assemblies: this one and the one defining
			// ServicesRegistrar.
			foreach (var assembly in new[] { Assembly.GetExecutingAssembly(), Assembly.GetAssembly(typeof(ServicesRegistrar)) })
				containerBuilder.RegisterApiControllers(assembly);

			#region controllers registration

			// Each lambda below registers under its concrete controller type, and because it is
			// registered after the assembly scan it decides how that controller is built.
			containerBuilder.Register(ctx => new WebUIConfigurationsController(
					ctx.Resolve<NoCredentialDirectoryObjectProvider>(),
					ctx.Resolve<IWebUIConfigurationAvailabilityChecker>(),
					ctx.Resolve<AppHttpRequestState>()));

			// Depends on IAppConfigurationRestrictor, which is obtained by casting the registered
			// IConfigurationRestrictor.
			containerBuilder.Register(ctx => new SelfPasswordResetController(
					ctx.Resolve<IAppConfigurationRestrictor>(),
					ctx.Resolve<IResourceProvider>(),
					ctx.Resolve<NoCredentialDirectoryObjectProvider>(),
					ctx.Resolve<ICryptoManager>(),
					ctx.Resolve<IAdaxesService>(),
					ctx.Resolve<ILogger>(), 
					ctx.Resolve<ISelfPasswordResetSessionManager>(),
					ctx.Resolve<AppHttpRequestState>()));

			containerBuilder.Register(ctx => new PasswordUtilsController(
				ctx.Resolve<IDirectoryObjectProvider>(),
				ctx.Resolve<IConfigurationRestrictor>(),
				ctx.Resolve<NoCredentialDirectoryObjectProvider>()));

			#endregion

			// Adds Autofac's standard MVC web abstractions such as the current HTTP context and
			// request.
			containerBuilder.RegisterModule(new AutofacWebTypesModule());

			var container = containerBuilder.Build();

			DependencyResolver.SetResolver(new AutofacDependencyResolver(container));

			// The second argument configures every Web API request lifetime scope, so services it
			// registers override container-level ones inside a request.
			System.Web.Http.GlobalConfiguration.Configuration.DependencyResolver =
				new AutofacWebApiDependencyResolver(
					container,
					RegisterRequestSpecificServices);

			// Resolved from the root container; it is registered as a singleton, so this is the
			// same instance any later resolution gets.
			var webUIConfigurationProviderCacheResetterProvider =
				container.Resolve<IConfigurationCacheResetterProvider>();

			// The cache resetter is only started when the web interface section is in Server mode;
			// in other modes this setup does nothing further.
			if (WebInterfaceSection.ReadOnlyInstance.Mode == WebInterfaceApplicationMode.Server)
				webUIConfigurationProviderCacheResetterProvider.InitServer();
				
			return container;
		}

		/// <summary>
		/// Each resolution reads HttpRequestState.AdaxesService afresh, because the registration
		/// has the default per-dependency lifetime and is not cached.
		/// </summary>
		static void RegisterRequestSpecificServices(ContainerBuilder containerBuilder)
		{
			containerBuilder.Register(ctx =>
			{
				var httpRequestState = ctx.Resolve<HttpRequestState>();

				return httpRequestState.AdaxesService;
			}).As<IAdaxesService>();
		}

		static void RegisterAccessControlServices(ContainerBuilder containerBuilder)
		{
			// A single ticket storage is shared by all requests; the context below gets the
			// default lifetime, so each resolve creates a new one.
			containerBuilder
				.RegisterType<TempTicketStorage>()
				.As<ITempTicketStorage>()
				.SingleInstance();

			containerBuilder
				.RegisterType<TempAuthTicketContext>()
				;
		}


		static void RegisterBasketServices(ContainerBuilder containerBuilder)
		{
			// Singleton storage built with a three-minute span along with the timer factory,
			// logger and authentication events.
			containerBuilder
				.Register(ctx => new BasketListItemsStorage(
					ctx.Resolve<ITimerFactory>(),
					TimeSpan.FromMinutes(3),
					ctx.Resolve<ILogger>(),
					ctx.Resolve<IAuthEvents>()
					))
				.As<IBasketListItemsStorage>()
				.SingleInstance();
		}

		static void RegisterDirectoryServices(ContainerBuilder containerBuilder)
		{
			// All six handlers share one service type; resolving
			// IEnumerable<IDirectorySearchScopeHandler> yields every one, while resolving a single
			// handler gets the last registered (MyManagedObjects). Each pairs a scope DTO with its
			// searcher builder.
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

			#region GroupMembersListViewDataProvider

			// Joins the other IListViewDataProviderFactory registrations in this class; the
			// provider and fetch task are registered as themselves so they can be resolved by
			// concrete type.
			containerBuilder.RegisterType<GroupMembersListViewDataProviderFactory>().As<IListViewDataProviderFactory>();
			containerBuilder.RegisterType<GroupMembersListViewDataProvider>();
			containerBuilder.RegisterType<FetchGroupMemberListItemTask>();

			#endregion GroupMembersListViewDataProvider

			#region ParentGroupsListViewDataProvider

			containerBuilder.RegisterType<ParentGroupsListViewDataProviderFactory>().As<IListViewDataProviderFactory>();
			containerBuilder.RegisterType<ParentGroupsListViewDataProvider>();
			containerBuilder.RegisterType<FetchParentGroupListItemTask>();

			#endregion ParentGroupsListViewDataProvider
		}

		static void RegisterConfigurationServices(ContainerBuilder containerBuilder)
		{
			// Default lifetime, so a new provider is created on every resolve.
			containerBuilder.RegisterType<ActiveConfigurationProvider>().As<IActiveConfigurationProvider>();

			containerBuilder
				.RegisterType<WebUIConfigurationAvailabilityChecker>()
				.As<IWebUIConfigurationAvailabilityChecker>()
				.SingleInstance();

			containerBuilder
				.RegisterType<AccessControlChecker>()
				.As<IAccessControlChecker>()
				.SingleInstance();

			// Receives every IWebUIConfigurationSnapshotModifier registered below, in registration
			// order, plus a five-minute span; the provider itself is not a singleton, so it is
			// rebuilt on each resolve.
			containerBuilder
				.Register(ctx => new WebUIConfigurationProvider(
						ctx.Resolve<NoCredentialDirectoryObjectProvider>(),
						ctx.Resolve<IEnumerable<IWebUIConfigurationSnapshotModifier>>(),
						ctx.Resolve<IWebUIConfigurationProviderCache>(),
						ctx.Resolve<IEmbeddedTranslationProvider>(),
						TimeSpan.FromMinutes(5)))
				.As<IWebUIConfigurationProvider>();

			// Created with no dependencies and shared for the container's lifetime.
			containerBuilder
				.Register(_ => new AppConfigurationRestrictorProvider())
				.As<IConfigurationRestrictorProvider>()
				.SingleInstance();

			containerBuilder
				.RegisterType<ConfigurationCacheResetter>()
				.As<IConfigurationCacheResetter>()
				.SingleInstance();

			// Wraps the singleton resetter; this is the instance Initialize resolves to call
			// InitServer.
			containerBuilder
				.Register(ctx => new ConfigurationCacheResetterProvider(
					ctx.Resolve<IConfigurationCacheResetter>(),
					ctx.Resolve<ILogger>()))
				.As<IConfigurationCacheResetterProvider>()
				.SingleInstance();

			#region Modifiers

			// Registration order in this region is the order the modifier collection reaches
			// WebUIConfigurationProvider; modifiers without SingleInstance are recreated each time
			// that provider is built.
			containerBuilder
				.RegisterType<SetDefaultUserNameDomainModifier>()
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.Register(ctx => new UseCommonSignInSettingsModifier(ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
				.As<IWebUIConfigurationSnapshotModifier>()
				.SingleInstance();

			containerBuilder
				.Register(ctx => new OperationAndActionModifier(
					ctx.Resolve<IAdaxesServiceProvider>()))
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.RegisterType<BrowsingFilterModifier>()
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.RegisterType<ViewPropertiesModifier>()
				.As<IWebUIConfigurationSnapshotModifier>()
				.SingleInstance();

			containerBuilder
				.RegisterType<OperationSettingsModifier>()
				.As<IWebUIConfigurationSnapshotModifier>()
				.SingleInstance();

			containerBuilder
				.Register(ctx => new CustomCommandOperationModifier(
					ctx.Resolve<IAdaxesConfigurationQueries>(),
					ctx.Resolve<ILogger>(),
					false))
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.RegisterType<MouseoverPopupSettingsModifier>()
				.As<IWebUIConfigurationSnapshotModifier>();

			// Passes hideDomainAndPath as true explicitly.
			containerBuilder
				.Register(ctx => new ReportInfoConfigurationModifier(
					hideDomainAndPath: true,
					ctx.Resolve<NoCredentialDirectoryObjectProvider>()))
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.RegisterType<HelpAndSupportLinkModifier>()
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.RegisterType<NormalizeColumnsSettingsModifier>()
				.As<IWebUIConfigurationSnapshotModifier>();

			containerBuilder
				.RegisterType<QuickSelectFilterSettingsModifier>()
				.As<IWebUIConfigurationSnapshotModifier>();

			#region UserImageProperties
			// Not a modifier despite its region; registered under its own type and built from the
			// resolved WebInterfaceConfigurationBase.
			containerBuilder.Register(
				ctx =>
					new UserImageProperties(ctx.Resolve<WebInterfaceConfigurationBase>())).As<UserImageProperties>();
			#endregion

			#endregion // Modifiers

			// The lambda's return type makes this the IAppConfigurationRestrictor registration;
			// resolving it throws an InvalidCastException if the registered
			// IConfigurationRestrictor does not implement that interface.
			containerBuilder
				.Register(ctx => (IAppConfigurationRestrictor)ctx.Resolve<IConfigurationRestrictor>())
				;
		}

		static void RegisterApprovalRequestsServices(ContainerBuilder containerBuilder)
		{
			// Singleton storage with a ten-minute span, built the same way as the basket storage.
			containerBuilder
				.Register(ctx => new ApprovalRequestsStorage(
					ctx.Resolve<ITimerFactory>(),
					TimeSpan.FromMinutes(10),
					ctx.Resolve<ILogger>(),
					ctx.Resolve<IAuthEvents>()
					))
				.As<IApprovalRequestsStorage>()
				.SingleInstance();

			containerBuilder.RegisterType<ApprovalRequestsListViewDataProvider>();
			containerBuilder.RegisterType<ApprovalRequestsListViewDataProviderFactory>().As<IListViewDataProviderFactory>();
			containerBuilder.RegisterType<ApprovalRequestsListViewColumnAdapterFactory>();

			// Another list view factory joining the IListViewDataProviderFactory collection.
			containerBuilder.RegisterType<ApprovalRequestApproversListViewDataProviderFactory>().As<IListViewDataProviderFactory>();

			containerBuilder.RegisterType<ListViewApprovalRequestDateColumnAdapter>();

			// Default lifetime, so each consumer gets its own wrapper.
			containerBuilder
				.RegisterType<ApprovalRequestOpsWrapper>()
				.As<IApprovalRequestOpsWrapper>();
		}

		static void RegisterSelfPasswordResetServices(ContainerBuilder containerBuilder)
		{
			// Singleton counter with a twenty-minute span; unlike the other storages it takes no
			// authentication events.
			containerBuilder
				.Register(ctx => new PasswordSelfServiceRequestCounter(
					ctx.Resolve<ITimerFactory>(),
					TimeSpan.FromMinutes(20),
					ctx.Resolve<ILogger>()))
				.As<IPasswordSelfServiceRequestCounter>()
				.SingleInstance();

			// ExternallyOwned stops Autofac from disposing sessions when a lifetime scope ends, so
			// whoever obtains a session is responsible for disposing it.
			containerBuilder
				.RegisterType<SelfPasswordResetSession>()
				.ExternallyOwned();

			// Singleton session storage that receives a two-minute span and the integer 16 as its
			// second and third arguments.
			containerBuilder
				.Register(ctx => new SelfPasswordResetSessionStorage(
					ctx.Resolve<ITimerFactory>(),
					TimeSpan.FromMinutes(2),
					16,
					ctx.Resolve<ILogger>()))
				.As<ISelfPasswordResetSessionStorage>()
				.SingleInstance();

			// Default lifetime over the singleton storage, so every manager instance shares the
			// same stored sessions.
			containerBuilder
				.RegisterType<SelfPasswordResetSessionManager>()
				.As<ISelfPasswordResetSessionManager>();

			// Singleton, so enrollment sessions are shared across all requests.
			containerBuilder
				.RegisterType<PssEnrollmentSessionStorage>()
				.As<IPssEnrollmentSessionStorage>()
				.SingleInstance();
		}

		static void RegisterReportServices(ContainerBuilder containerBuilder)
		{
			// Provider registered as itself so it can be resolved by concrete type, with its
			// factory joining the list view factory collection.
			containerBuilder.RegisterType<ReportListViewDataProvider>();
			containerBuilder.RegisterType<ReportListViewDataProviderFactory>().As<IListViewDataProviderFactory>();
		}

		static void RegisterScheduledReportsServices(ContainerBuilder containerBuilder)
		{
			// Only the factory is registered here; it joins the same IListViewDataProviderFactory
			// collection.
			containerBuilder.RegisterType<ScheduledReportsListViewDataProviderFactory>().As<IListViewDataProviderFactory>();
		}

		static void RegisterFavoritesServices(ContainerBuilder containerBuilder)
		{
			// Singleton favorites storage with a ten-minute span, timer factory, logger and
			// authentication events.
			containerBuilder
				.Register(ctx => new FavoritesItemsStorage(
					ctx.Resolve<ITimerFactory>(),
					TimeSpan.FromMinutes(10),
					ctx.Resolve<ILogger>(),
					ctx.Resolve<IAuthEvents>()
				))
				.As<IFavoritesItemsStorage>()
				.SingleInstance();
		}
	}
}

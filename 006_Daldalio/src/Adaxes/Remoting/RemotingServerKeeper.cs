/*
 * Builds the process-wide remoting server once from a configuration file and hands it out
 * afterwards. Initialize must run before Server is read; until then Server throws
 * InvalidOperationException. Later Initialize calls return without rereading the configuration.
 * CreateServer sets up a secure TCP channel, binary serialization, a type-name binder, custom
 * server and client sinks, and a list of single-call services, each reachable under its own .rem
 * name.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Service;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Channels.Tcp;
using Daldalio.Remoting.Configuration;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Serialization.Binary;

namespace Daldalio.Adaxes.Remoting
{
	internal static class RemotingServerKeeper
	{
		/// <summary>
		/// Set only after the server is built. If reading the configuration or CreateServer throws,
		/// the keeper stays uninitialized and a later Initialize runs again.
		/// </summary>
		private static bool initialized;

		private static IRemotingServer server;
		public static IRemotingServer Server
		{
			get
			{
				if (!initialized)
				{
					throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
				}

				return server;
			}
		}

		public static void Initialize(string configPath)
		{
			if (initialized)
			{
				return;
			}

			server = CreateServer(RemotingConfiguration.ReadFrom(configPath));

			initialized = true;
		}

		private static IRemotingServer CreateServer(RemotingConfiguration configuration)
		{
			// 54782 is the default port, which the configured channel settings may override.
			TcpChannel channel = new TcpChannel()
			{
				ServerNetworkPort = 54782
			};

			// The settings apply only when the channel ref is exactly "tcp", compared
			// case-sensitively; otherwise the defaults stay.
			if (configuration.Channel != null && configuration.Channel.Ref == "tcp")
			{
				channel.InitFrom(configuration.Channel.Settings);
			}

			// Secure is set after InitFrom, so configuration settings can't turn it off.
			channel.Secure = true;

			// Each service type is registered in SingleCall mode under a distinct URI. A new
			// service needs another RegisterWellKnownService call before Build.
			return new RemotingServerBuilder()
				.SetChannel(channel)
				.SetSerializer(new BinaryMessageSerializer())
				.SetupTypeBinder(SetupTypeNameBinder)
				.AddCustomServerSink(new AdmServerMessageSink())
				.AddCustomClientSink(new AdmClientMessageSink())
				.RegisterWellKnownService(typeof(AdmObjectFactory), "ObjectFactory.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmEchoService), "EchoService.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(WellKnownContainerResolver), "WellKnownContainerResolver.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(Daldalio.Adaxes.Directory.Schema.ServiceDirectorySchemaProvider),
					"ServiceSchema.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmSponsorManager), "SponsorManager.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmConfigurationInfoFactory), "ConfigurationInfoFactory.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmSessionManager), "SessionManager.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmServiceNoticeBoardManager),
					"NoticeBoardManager.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(QueriesObjectsFactory),
					"QueriesObjectsFactory.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmSelfPasswordResetManagerFactory),
					"SelfPasswordResetManagerFactory.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AdmUsernameOpsManager),
					"UsernameOpsManager.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(LogCommunicationInfoProvider),
					"LogCommunicationInfoProvider.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(ServiceDateTime),
					"ServiceDateTime.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AttributeAliasProvider),
					"AttributeAliasProvider.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(AttributeFriendlyNamesProvider),
					"AttributeFriendlyNamesProvider.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(
					typeof(Daldalio.Adaxes.AccessControl.Auth.AuthenticationManagerProvider),
					"AuthenticationManagerProvider.rem",
					WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(ApprovalRequestOpsManager),
					"ApprovalRequestOpsManager.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(ManagedDomainsOpsManager),
					"ManagedDomainsOps.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(DirectoryObjectRequirementsProvider),
					"DirectoryObjectRequirementsFactory.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(EditDirectoryValuesSessionProvider),
					"EditDirectoryValueSessionProvider.rem", WellKnownObjectMode.SingleCall)
				.RegisterWellKnownService(typeof(ServiceApiDispatcherFactory),
					"ServiceApiDispatcherFactory.rem", WellKnownObjectMode.SingleCall)

				.Build();
		}

		private static void SetupTypeNameBinder(TypeNameBinderParams parameters)
		{
			// Adds the assemblies of IAdmNamespace and IRemotingServer to those whose type names
			// get qualified, and allows System.Core types.
			parameters
				.AddToBeQualified(typeof(IAdmNamespace).Assembly.GetName(), typeof(IRemotingServer).Assembly.GetName())
				.AddSystemCoreToAllowed();
		}
	}
}

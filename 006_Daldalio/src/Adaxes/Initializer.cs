/*
 * Manages the service's lifetime. Startup runs a fixed, ordered list of initialization steps that
 * all share one InitializationContext, and Shutdown stops the subsystems again. Startup moves the
 * shared service status from unavailable to initializing. It moves it on to available only if
 * every step finished without a shutdown request. While Startup runs, a ManualResetEvent stays
 * reset, so Shutdown waits for a running startup to end before it stops anything. Steps can queue
 * actions on the context to run after the whole list, and several steps hook the
 * ServiceShuttingDown event to unregister the task manager clients they added.
 */
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes
{
	using System;
	using System.Collections;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Globalization;
	using System.Threading;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography.X509Certificates;
	using System.Net.Security;
	using System.IO;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Adsi.Exchange;
	using Daldalio.Adaxes.Adsi.Exchange.Configuration;
	using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
	using Daldalio.Adaxes.Adsi.Microsoft365;
	using Daldalio.Adaxes.Reports;
	using Daldalio.Adaxes.AccessControl;
	using Daldalio.Adaxes.AccessControl.Auth;
	using Daldalio.Adaxes.Backend;
	using Daldalio.Adaxes.CommandPipeline;
	using Daldalio.Adaxes.Directory.Connectors.OnPremise;
	using Daldalio.Adaxes.Directory.Configuration;
	using Daldalio.Adaxes.Directory.ExtendingObjects;
	using Daldalio.Adaxes.Directory.ExtendingObjects.Sync;
	using Daldalio.Adaxes.Directory.Schema;
	using Daldalio.Adaxes.Directory.ServerInfo;
	using Daldalio.Adaxes.Licensing;
	using Daldalio.Adaxes.Management;
	using Daldalio.Adaxes.Management.WebInterface;
	using Daldalio.Adaxes.Adsi.PostponedOperations;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
	using Daldalio.Adaxes.Interop.PowerShell;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Utils.Json;
	using Daldalio.Adaxes.Utils.Security;
	using Daldalio.Adaxes.Utils.SystemLog;
	using Daldalio.Adaxes.PasswordSelfService;
	using Daldalio.Adaxes.Adsi.RuleBasedGroups;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Remoting;
	using Daldalio.Adaxes.ApprovalRequests;
	using Strings = Resources.Strings;
	using Daldalio.Adaxes.ServiceLocation;
	using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

	/// <summary>
	/// All members are static, so the service status handling, the wait event and the event
	/// subscribers are shared by the whole process.
	/// </summary>
	public static class Initializer
	{
		#region Types and Delegates

		/// <summary>
		/// Every startup step has this signature, so methods of other classes, such as
		/// ConfigurationSetSecureKeyStorage.Init, can sit in the list as long as they take the
		/// context.
		/// </summary>
		private delegate void InitMethod(InitializationContext context);

		#endregion

		/// <summary>
		/// UninstallBackend converts this value with ComHresult.FromWin32 and compares it with the
		/// COMException code from DeletePartition to decide whether to use the LDAP tree-delete
		/// fallback.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		/// <summary>
		/// The event starts signalled, so Shutdown does not block if Startup never ran. Startup
		/// resets it, and Startup's finally block sets it again whether the steps succeed, throw or
		/// stop early.
		/// </summary>
		private static readonly ManualResetEvent waitInitializationEvent = new(true);

		/// <summary>
		/// Shutdown reads this flag twice: first to remove the SCPs before the subsystems stop, and
		/// again to uninstall the backend at the very end.
		/// </summary>
		private static bool cleanupOnShutdown = false;

		/// <summary>
		/// Raised once in Shutdown, after the startup wait and before any subsystem stops.
		/// RegisterBackendObjectsIdsProcessor and RegisterEntraAppSecretExpiredNotificationTask
		/// subscribe here to unregister their task manager clients.
		/// </summary>
		public static event EventHandler ServiceShuttingDown;
		/// <summary>
		/// Raised after the credential managers and ReplicableSecureStorage have shut down, but
		/// before AdaxesServiceMonitor stops and before any backend uninstall.
		/// </summary>
		public static event EventHandler ServiceShutDown;

		public static bool CleanupOnShutdown
		{
			get { return cleanupOnShutdown; }
			set { cleanupOnShutdown = value; }
		}

		/// <summary>
		/// An exception from a step is not caught here, so it reaches the caller and leaves the
		/// status at initializing. The finally block still releases any Shutdown that is waiting on
		/// the event.
		/// </summary>
		public static void Startup()
		{
			// Subscribed before any step runs, so unhandled exceptions on threads started during
			// initialization are logged too. Nothing in this class removes the handler.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			try
			{
				// The status changes only if it is currently unavailable. If it is already
				// shutting down, it stays unchanged, and the check inside the loop ends startup
				// after the first step.
				ServiceStatusObservable.SetServiceStatusIfEqual(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING, ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE);
				// The event is reset only after the status change, so any Shutdown that arrives
				// from here on blocks until the finally block sets the event.
				waitInitializationEvent.Reset();

				// Top-level operations

				InitMethod[] methods =
				[
					LoadLocalConfiguration,
					InitializePerformanceCounters,
					
					CreateIncompleteCurrentComputerScp,
					InitializeBackend,
					InitializeServerInfoFactory,
					InitializeServiceDirectorySchema,
					InitAdaxesServiceMonitor,
					InitReplicableSecureStorage,
					InitializeCredentialManager,
					InitializeManagedDomainServices,
					ConfigurationSetSecureKeyStorage.Init,
					InitializeServiceConnectionPointServices,
					InitializeConfigurationParameterCache,
					InitializeDirectoryErrorExceptionBuilderSettings,
					InitializePostponedOperationsQueue,
					InitializePipelineProcessor,
					InitAccountNameResolver,
					InitMailSettings,
					InitializeBusinessUnit,
					InitializePasswordSelfService,
					MigrateSpellOutDictionary,
					InitCloudServices,
					InitializeWebUI,
					InitReports,
					InitializeBuiltinObjects,
					RegisterBackendObjectsIdsProcessor,
					InitializeClientApps,
					ScheduleLicenseVerification,
					RegisterWellKnownContainers,
					InitializeBetaTimeBomb,
					RegisterDefaultServiceAdminDomain,
					RegisterWebInterface,
					InitExchangeApis,
					RegisterExtendingObjectsTask,
					RegisterRevokeUnusedAuthenticatorApplicationsTask,
					InitRuleBasedGroupManager,
					InitRunAsCredentialManager,
					RegisterApprovalRequestTasks,
					RegisterEntraAppSecretExpiredNotificationTask,
					InitAuthenticationServices,
					InitPowerShellEnvironmentCache,
					InitBackendObjectAsyncRemover,
					RegisterLegacyAdaxesServiceNotifyTask,
					WarmUpManagedDomainExtraData,
					InitJsonSerializer
				];
				// The same context goes to every step. Its IsFirstStart, RestoreConfigurationInfo
				// and AfterInitActions are read again after the loop, so steps pass state to each
				// other through it.
				InitializationContext context = new();

				// When the context supplies a culture, it becomes the default for threads created
				// later and also applies to the current thread, so later steps format text with
				// it. Otherwise the process culture is kept.
				if (context.InitializationCulture != null)
				{
					CultureInfo.DefaultThreadCurrentCulture = context.InitializationCulture;
					CultureInfo.DefaultThreadCurrentUICulture = context.InitializationCulture;
					Thread.CurrentThread.CurrentCulture = context.InitializationCulture;
					Thread.CurrentThread.CurrentUICulture = context.InitializationCulture;
				}

				// Both message catalogs are initialized before the first step, so steps that log
				// find them ready.
				SystemLog.LogMessagesAdsi.Initialize();
				SystemLog.LogMessagesService.Initialize();

				// Steps run strictly in list order, and later steps use what earlier ones set up.
				// For example, RegisterBackendObjectsIdsProcessor reads AdaxesServiceMonitor data,
				// which relies on InitAdaxesServiceMonitor having run first, so moving a step can
				// break it.
				foreach (InitMethod m in methods)
				{
					m(context);

					// Checked after every step, so a Shutdown request stops startup at the next
					// step boundary. Returning here skips the first-start flag, the deferred
					// actions and the switch to available, but the finally block still sets the
					// event.
					if (ServiceStatusObservable.GetServiceStatus() == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
						return;
				}

				// The first-start flag is recorded only after every step has completed; a failed
				// or interrupted run never reaches this call.
				if (context.IsFirstStart)
				{
					InitializationContext.SetFirstStartIsPerformedFlag();
				}

				//We reset the info in any case
				if (context.RestoreConfigurationInfo != null)
				{
					// Cleared after every step has had the chance to read it, whether or not any
					// step used it.
					InitializationContext.ResetRestoreConfigurationInfo();
				}

				// Actions that steps queued run only after the whole list and the flag updates
				// above. An exception here propagates just like a step failure.
				foreach (Action action in context.AfterInitActions)
				{
					action();
				}

				// Accept only server certificates that pass standard validation
				ServicePointManager.ServerCertificateValidationCallback =
					delegate (Object _, X509Certificate _, X509Chain _, SslPolicyErrors sslPolicyErrors)
						{ return sslPolicyErrors == SslPolicyErrors.None; };
				// Both settings apply only after all steps have run, so outgoing connections made
				// during the steps use the earlier process settings. From here on, connections are
				// limited to TLS 1.2 and 1.3.
				ServicePointManager.SecurityProtocol =
					SecurityProtocolType.Tls12 |
					SecurityProtocolType.Tls13;

				// The status becomes available only if it is still initializing, so a shutdown
				// that began after the last check is not overwritten.
				ServiceStatusObservable.SetServiceStatusIfEqual(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE, ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING);
			}
			finally
			{
				// Always runs, including on an exception or an early return, so a waiting Shutdown
				// can proceed.
				waitInitializationEvent.Set();
			}
		}

		/// <summary>
		/// If any stop call throws, the rest of the teardown is skipped and the exception is only
		/// logged. The status always ends as unavailable.
		/// </summary>
		public static void Shutdown()
		{
			try
			{
				// The status is set before waiting, so a running Startup sees it at its next step
				// check and returns early instead of finishing.
				ServiceStatusObservable.SetServiceStatus(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN);
				// Blocks until Startup's finally block runs. It returns at once if Startup never
				// ran, because the event starts signalled.
				waitInitializationEvent.WaitOne();

				// Subscribers are notified while TaskManager is still alive, so they can
				// unregister their clients before TaskManager is disposed a few lines below.
				OnServiceShuttingDown(EventArgs.Empty);

				if (CleanupOnShutdown)
				{
					// Removed while ServiceConnectionPointServices is still running; its own
					// Shutdown comes later in this method.
					ServiceConnectionPointServices.RemoveCurrentServiceAllScps();
				}

				PipelineProcessor.Shutdown();
				ExchangeApiManager.Shutdown();
				// Disposed after the pipeline and the Exchange APIs have stopped. Clients that
				// subscribed to ServiceShuttingDown have already unregistered by this point.
				TaskManager.Instance.Dispose();
				ServiceDirectorySchemaProvider.Shutdown();
				ServiceConnectionPointServices.Shutdown();
				ManagedDomainsOpsManager.Instance.Shutdown();
				ManagedDomainServices.Shutdown();
				DomainCredentialManager.Instance.Shutdown();
				OnPremiseServerInfoFactory.Shutdown();
				PerformanceCounters.Shutdown();
				WellKnownContainerManager.UnregisterAll();

				// Saved after the managers above have stopped but before the credential managers
				// and secure storage stop. SaveLocalConfiguration only logs its own failures, so
				// the teardown continues.
				SaveLocalConfiguration();

				RunScriptAsCredentialManager.Instance.Shutdown();
				MailSettingsCredentialManager.Instance.Shutdown();
				ReplicableSecureStorage.Shutdown();

				OnServiceShutDown(EventArgs.Empty);

				// The service monitor stops only after ServiceShutDown subscribers have run.
				AdaxesServiceMonitor.Shutdown();

				if (CleanupOnShutdown)
				{
					// Backend removal comes last, after every subsystem that could use the backend
					// has stopped.
					UninstallBackend();
				}
			}
			catch (Exception ex)
			{
				// Shutdown does not rethrow. An exception from any stop call skips all remaining
				// teardown, including the backend uninstall, and is only logged.
				string error = String.Format(CultureInfo.CurrentCulture, Strings.ErrorServiceTerminatedWithErrorTemplate, ex.ToString());
				Logger.Log(LogMessagesService.ErrorServiceTerminatedWithError, ex.ToString(), new LogMessageOptions() { Exception = ex });
			}
			finally
			{
				// Unconditional, so the status ends as unavailable even after a failed teardown.
				ServiceStatusObservable.SetServiceStatus(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE);
			}
		}

		// This method is not thread safe!
		public static void InitializeRemoting(string baseDirectory, Module module)
		{
			// A null module falls back to the manifest module of the executing assembly; that
			// module's name becomes part of the config file name.
			if (module == null)
				module = Assembly.GetExecutingAssembly().ManifestModule;

			// A separator is added only when it is missing. For example, base "C:\Svc" and module
			// "svc.exe" give "C:\Svc\svc.exe.config". A null or empty base leaves just the
			// module-based name.
			if (!String.IsNullOrEmpty(baseDirectory) &&
				baseDirectory[baseDirectory.Length - 1] != Path.DirectorySeparatorChar)
			{
				baseDirectory += Path.DirectorySeparatorChar;
			}

			string remotingConfigFileName = baseDirectory + module.Name + ".config";
			try
			{
				// Server is read only after Initialize has run, and the client is handed to
				// RemotingClientProvider before the server starts listening.
				RemotingServerKeeper.Initialize(remotingConfigFileName);
				RemotingClientProvider.SetClient(RemotingServerKeeper.Server.Client);
				RemotingServerKeeper.Server.StartListening();
			}
			catch (Exception ex)
			{
				// Any failure in the three calls above is wrapped in InitializationException,
				// keeping the original as the inner exception.
				throw new InitializationException(Strings.ErrorFailedToInitializeRemoting, ex);
			}
		}

		/// <summary>
		/// The sender is typeof(Initializer) because the class is static and has no instance to
		/// pass.
		/// </summary>
		private static void OnServiceShuttingDown(EventArgs args)
		{
			if (ServiceShuttingDown != null)
			{
				// ReSharper disable PossiblyMistakenUseOfParamsMethod
				ServiceShuttingDown(typeof(Initializer), args);
				// ReSharper restore PossiblyMistakenUseOfParamsMethod
			}
		}

		private static void OnServiceShutDown(EventArgs args)
		{
			if (ServiceShutDown != null)
			{
				ServiceShutDown(typeof(Initializer), args);
			}
		}

		private static void InitializePerformanceCounters(InitializationContext initContext)
		{
			PerformanceCounters.Startup();
		}

		private static void InitializeServerInfoFactory(InitializationContext initContext)
		{
			OnPremiseServerInfoFactory.Startup();
		}

		private static void InitializeBackend(InitializationContext initContext)
		{
			BackendInitializer.Initialize(initContext);
		}

		private static void InitializeCredentialManager(InitializationContext initContext)
		{
			DomainCredentialManager.Instance.Startup(initContext);
		}

		private static void InitializeManagedDomainServices(InitializationContext initContext)
		{
			// Managed forest schemas are loaded after ManagedDomainServices starts.
			// ServiceDirectorySchemaProvider was already started by the earlier
			// InitializeServiceDirectorySchema step.
			ManagedDomainServices.Startup();
			ServiceDirectorySchemaProvider.InitManagedForestSchemas();
		}

		private static void WarmUpManagedDomainExtraData(InitializationContext context)
		{
			// Runs as one of the last steps, after all registrations; Shutdown stops the same
			// manager.
			ManagedDomainsOpsManager.Instance.Startup();
		}

		private static void InitializeServiceConnectionPointServices(InitializationContext initContext)
		{
			ServiceConnectionPointServices.Startup();
		}

		private static void InitializeConfigurationParameterCache(InitializationContext context)
		{
			// A failure here is wrapped in InitializationException and aborts startup, unlike
			// steps that only log their errors.
			try
			{
				ConfigurationParameterCache.Instance.EnsureUpToDate();
			}
			catch (Exception ex)
			{
				throw new InitializationException(Strings.ErrorInitConfigParamsCache, ex);
			}
		}

		private static void InitializeDirectoryErrorExceptionBuilderSettings(InitializationContext context)
		{
			// Replaces a process-wide setting of DirectoryErrorExceptionBuilder with one backed by
			// service configuration. It runs right after the configuration parameter cache is
			// brought up to date.
			DirectoryErrorExceptionBuilder.Settings = new ServiceConfigDirectoryErrorExceptionBuilderSettings();
		}

		private static void InitializeServiceDirectorySchema(InitializationContext initContext)
		{
			ServiceDirectorySchemaProvider.Startup();
		}

		private static void InitializePostponedOperationsQueue(InitializationContext initContext)
		{
			PostponedOperationQueue.Instance.Init(initContext);
		}

		private static void InitializePipelineProcessor(InitializationContext initContext)
		{
			PipelineProcessor.Startup(initContext);
		}

		private static void InitializeBusinessUnit(InitializationContext initContext)
		{
			BusinessUnits.BusinessUnitsInitializer.Startup(initContext);
		}

		private static void InitializeBuiltinObjects(InitializationContext initContext)
		{
			BuiltinConfigInitializer.Init(initContext);

			// Recording the version is best effort: a failure is logged and startup continues. A
			// failure in BuiltinConfigInitializer.Init, by contrast, propagates.
			try
			{
				initContext.SaveCurrentVersionIfGreaterThanMax();
			}
			catch (Exception ex)
			{
				Logger.Log(LogMessagesService.ErrorUpdateMaxVersionInConfigSet, new LogMessageOptions { Exception = ex }, (object)null);
			}
		}

		/// <summary>
		/// Sets the ConfigurationObjectIdProcessorTask to the TaskManager
		/// </summary>
		private static void RegisterBackendObjectsIdsProcessor(InitializationContext initContext)
		{
			// isUpgrade is true when any record returned by AdaxesServiceMonitor.GetData has a
			// version below Adaxes20262. Together with the local after-upgrade check, it decides
			// whether the ID processor task is registered at all.
			var isUpgrade = AdaxesServiceMonitor.GetData().Any(data => data.Version < AdaxesVersions.Adaxes20262);
			if (initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20262) || isUpgrade)
			{
				var managerClient = new ConfigurationObjectIdProcessorTaskManagerClient(isUpgrade);
				TaskManager.Instance.RegisterClient(managerClient);

				// The client is unregistered when ServiceShuttingDown is raised, which happens
				// before Shutdown disposes TaskManager.
				ServiceShuttingDown += (_, _) => TaskManager.Instance.UnregisterClient(managerClient);
			}
		}

		private static void InitializePasswordSelfService(InitializationContext initContext)
		{
			PasswordSelfServiceInitializer.Initialize();
		}

		private static void MigrateSpellOutDictionary(InitializationContext initContext)
		{
			AdmConfigurationSetSettingsHelper.MigrateSpellOutDictionaryFromFile(initContext);
		}

		private static void InitializeWebUI(InitializationContext initContext)
		{
			WebInterfaceInitializer.Init(initContext);
		}

		private static void InitializeClientApps(InitializationContext initContext)
		{
			try
			{
				// Only a COMException is turned into an InitializationException; any other
				// exception propagates unwrapped and also aborts startup.
				WellKnownContainerManager.EnsureExistsAndRegistered(
					AdmClientAppContainer.ContainerPath, "adm-ClientAppsContainer",
					Resources.BackendStrings.BackendContainerDescriptionClientAppsContainer, "ClientAppsContainer");
			}
			catch (COMException ex)
			{
				throw new InitializationException(
					String.Format(CultureInfo.CurrentCulture,
						Strings.ErrorFailedToCreateContainerTemplate,
						FormattedMessageUtils.EncloseConfigObjectName("CN=Client Apps")),
					ex);
			}

			// Runs only after the container is known to exist and be registered.
			AdmClientAppContainer.EnsureClientAppsCreated();

			// After an upgrade to Adaxes20262, the description of the object at RestApiPath is
			// replaced with a single-element array holding a fixed string, and the change is
			// written with SetInfo.
			if (initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20262))
			{
				IAdmObject cont = AdmObjectBinder.BindToObject(AdmClientAppContainer.RestApiPath) as IAdmObject;
				((IADs)cont).Put("description", new[] { "Configuration.DescriptionBuiltinRestApi" });
				((IADs)cont).SetInfo();
			}
		}

		private static void InitAuthenticationServices(InitializationContext context)
		{
			AuthenticationTokenEncryptKeyStorage.Instance.Init();

			AuthenticationTicketInvalidationManager.Instance.Init();

			// Expired account tokens are cleaned up every hour through TaskManager.
			TaskManager.Instance.RegisterPeriodicalTask(AccountTokenManager.GetCleanupExpiredAccountTokensTask(), TimeSpan.FromHours(1));
		}

		private static void InitAdaxesServiceMonitor(InitializationContext context)
		{
			AdaxesServiceMonitor.Startup();
		}
		
		private static void InitPowerShellEnvironmentCache(InitializationContext context)
		{
			PowerShellEnvironmentCache.Init();
		}

		private static void InitBackendObjectAsyncRemover(InitializationContext context)
		{
			BackendObjectAsyncRemover.ForReplicatedPartition.InsureAllObjectsDeleted();
		}

		private static void RegisterLegacyAdaxesServiceNotifyTask(InitializationContext context)
		{
			TaskManager.Instance.RegisterClient(new LegacyAdaxesServiceNotifyTaskManagerClient());
		}

		private static void InitJsonSerializer(InitializationContext context)
		{
			JsonSerializationHelper.SetServiceContext();
		}

		/// <summary>
		/// Registers a default service administration domain represented by the adm-ManagedDomain object.
		/// The logged in domain name is used to create the object name. If a user namespace is detected,
		/// no domain is registered at all.
		/// </summary>
		private static void RegisterDefaultServiceAdminDomain(InitializationContext context)
		{
			try
			{
				// Acts only on the very first start, when BackendReplicationSource is empty and no
				// managed domain exists yet. Restarts and replicated setups never add a default
				// domain.
				if (context.IsFirstStart && String.IsNullOrEmpty(context.BackendReplicationSource) &&
					 !ManagedDomainServices.HasAnyManagedDomain())
				{
					UsernameInfo userInfo = UsernameInfo.GetCurrentUserInfo();
					// If the current user has no domain name, nothing is registered.
					if (userInfo.DomainName == null)
						return;

					var managedDomainContainer = (IADsContainer)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ManagedDomains"));

					string domainName = userInfo.DomainName;
					// Lowercased with invariant rules, so the RDN does not depend on culture. For
					// example, "EXAMPLE" becomes dc=example.
					domainName = domainName.ToLowerInvariant();

					IAdmManagedDomain managedDomain = (IAdmManagedDomain)managedDomainContainer.Create("adm-ManagedDomain", new Rdn("dc", domainName).ToString());

					try
					{
						managedDomain.Register(null, null);
					}
					catch (Exception)
					{
						//Here we ignore any registration errors at this point of service initialization
						//because even just creating the managed domain object has helped us a lot.
						//Most likely now we have only rights just to create managed domain objects
						//(without registering them) in the managed domains container because we are
						//the LocalSystem and hold no rights usually in any other AD domain except the one we are
						//are a member of. We got exactly cut by the ability of the LocalSystem to
						//use Negotiate involving Kerberos ticketing system. In such case registration
						//will succeed provided that we explicitly specify the DC and user credentials.
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure outside the ignored Register call, such as a failed bind or Create,
				// is logged, and startup continues.
				Logger.Log(LogMessagesService.ErrorRegisterDefaultAdminDomain, new LogMessageOptions() { Exception = ex }, (object)null);
			}
		}

		/// <summary>
		/// Initializes a singleton instance of an object that provides methods for resolving
		/// display names, canonical names and security identifiers (SIDs) for accounts
		/// </summary>
		private static void InitAccountNameResolver(InitializationContext context)
		{
			BaseAccountNameResolver.Instance = new AccountNameResolver();
		}

		private static void CreateIncompleteCurrentComputerScp(InitializationContext context)
		{
			// We must create SCP of the current computer to let invoker know that
			// service is being installed on it. It's required because invoker may
			// request service on exact computer, but during installation it's not
			// registered with its SCP yet.
			if (!context.IsFirstStart)
				return;

			// The SCP is marked incomplete and targets the computer-object location. It is written
			// through a connection to the computer's domain.
			var scp = new ServiceConnectionPointBuilder() { CreateIncomplete = true}.Create(ServiceConnectionPointLocation.ComputerObject);

			// The directory is chosen by the computer's domain. DirectoryIdentifierPortSelector
			// then sets the port for the LDAP connection.
			string currentDomainName = SafeNativeMethods.GetComputerDomainName(null);
			NtdsDirectoryIdentifier domainId = new NtdsDirectoryIdentifier(currentDomainName);
			domainId = DirectoryIdentifierPortSelector.SelectPort(domainId);

			try
			{
				// WriteableRequired asks the locator for a writable directory server, since this
				// step writes an object.
				ServiceConnectionPointManager scpManager = new ServiceConnectionPointManager((LdapDirectoryIdentifier)domainId, null, LocatorFlags.WriteableRequired);
				using (scpManager)
				{
					try
					{
						scpManager.Create(scp, ServiceConnectionPointLocation.ComputerObject);
					}
					catch (ServiceConnectionPointException)
					{
						// Hmm... Most likely there's an SCP with this name, but with other IP address.
						// Try to remove it and create our new one.
						scpManager.Remove(scpManager.CreateDistinguishedName(scp.CommonName, ServiceConnectionPointLocation.ComputerObject));
						// The retry is not guarded. If it fails again, the outer catch logs the
						// error and startup continues.
						scpManager.Create(scp, ServiceConnectionPointLocation.ComputerObject);
					}
				}
			}
			catch (ServiceConnectionPointException ex)
			{
				// Only ServiceConnectionPointException is caught here; other exceptions propagate
				// and abort startup.
				Logger.Log(LogMessagesService.ErrorUpdateScpCurrentComputer, new LogMessageOptions { Exception = ex });
			}
		}

		private static void UninstallBackend()
		{
			try
			{
				try
				{
					// The first attempt deletes the local partition through the AD LDS instance.
					// Both this path and the fallback write LocalPartitionWasDeleted.
					BackendInfo.Instance.AdamInstance.DeletePartition(BackendInfo.Instance.LocalPartition.PartitionDN);
					Logger.Log(LogMessagesService.LocalPartitionWasDeleted);
				}
				catch (COMException ex)
				{
					// Only the no-such-object code takes the LDAP fallback. Any other COMException
					// is rethrown to the outer catch and logged as a failed deletion.
					if (ex.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
						throw;
					using LdapConnection conn = new LdapConnectionBuilder(BackendInfo.Instance.Server).Build();
					string partitonDisplayPath = ObjectNameHelper.GetObjectNameForErrorMessage(BackendInfo.Instance.LocalPartition.PartitionPath);
					DeleteRequest delRequest = new DeleteRequest(BackendInfo.Instance.LocalPartition.PartitionDN);
					// With TreeDeleteControl, the delete request removes the partition object
					// together with its whole subtree.
					delRequest.Controls.Add(new TreeDeleteControl());
					// Exceptions from SendRequest are not COMException, so neither catch here
					// handles them, and they reach Shutdown's catch.
					conn.SendRequest(delRequest);
					Logger.Log(LogMessagesService.LocalPartitionWasDeleted, partitonDisplayPath);
				}
			}
			catch (COMException ex)
			{
				Logger.Log(LogMessagesService.FailedDeleteLocalPartition, new LogMessageOptions { Exception = ex });
			}

			////Uninstall the AD LDS instance
			try
			{
				// The instance is removed only when the configuration set holds more than one
				// instance. With a single instance, only the log entry below is written.
				if (BackendInfo.Instance.AdamInstance.ConfigurationSet.FindInstances().Count > 1)
				{
					// remove is only possible when at least 2 instances are registered.
					// We are in CleanupOnShutdown mode bluntly removing our only instance causes exception "access denied" (0x80070005)
					// This is the nature of AD LDS/AD services that at least one instance in a set left (amazing bug!)
					// We simply ignore this error and the next time contruct is quite simple - simply COMMANDREMOVE ADDR MSI
					// When the last instance removed, the set is destroyed automatically right way at the precise moment of the
					// remove call (no need to call set.remove too).
					BackendInfo.Instance.AdamInstance.ConfigurationSet.RemoveInstance(BackendInfo.Instance.AdamInstance);
				}
				Logger.Log(LogMessagesService.AdamWasUninstalled);
			}
			catch (COMException ex)
			{
				// Logs the instance's service name and the error message. A failure here does not
				// stop the rest of this method.
				Logger.Log(LogMessagesService.ErrorRemoveAdam, new object[] { BackendInfo.Instance.AdamInstance.DsServiceName, ex.Message }, new LogMessageOptions { Exception = ex });
			}
		}

		private static void ScheduleLicenseVerification(InitializationContext initContext)
		{
			LicenseVerifier.ScheduleFirstCheck();
		}

		private static void RegisterWellKnownContainers(InitializationContext initContext)
		{
			// Each path is paired with a fixed string key. Shutdown later drops all of them with
			// UnregisterAll.
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.Instance.ConfigurationContainerPath, "ConfigurationRoot"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, "ConfigurationSetSettings"));
			//There was a problem with MailSettings, because earlier(less 3.13 ver) it was a part of configuration set settings that can't be save w/o
			//engine because of it's access rights!
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(AdmConfigurationSetSettings.MailSettingsObjectPath, "MailSettings"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.Instance.ExtendingObjectsContainerPath, "ExtendingObjects"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.Instance.LocalPartition.PartitionPath, "LocalPartition"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.Instance.ReplicatedPartition.PartitionPath, "ReplicatedPartition"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(AdmServiceSettings.ServiceSettingsObjectPath, "ServiceSettings"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.GetContainerPath("WebUISetting"), "WebUISetting"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.GetContainerPath("SmsSettings"), "SmsSettings"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.GetContainerPath("SelfServiceClientSettings"), "SelfServiceClientSettings"));
			WellKnownContainerManager.RegisterWellKnownContainer(
				new WellKnownContainerInfo(BackendInfo.GetContainerPath("CommandQueue"), "CommandQueue"));
		}

		private static void InitializeBetaTimeBomb(InitializationContext context)
		{
			BetaTimeBomb.Initialize();
		}

		private static void RegisterWebInterface(InitializationContext initContext)
		{
			// Runs only on first start and only when the context supplies a web interface URL.
			if (!initContext.IsFirstStart || String.IsNullOrEmpty(initContext.WebInterfaceUrl))
				return;

			AdsPath path = BackendInfo.GetContainerPath("WebUISetting");
			try
			{
				IADsContainer webuiSettingsContainer = (IADsContainer)AdmObjectBinder.BindToObject(path);
				// Filtered to adm-WebUISettings objects. If any already exists, the step returns,
				// so repeated runs never add a second settings object.
				webuiSettingsContainer.Filter = new[] { "adm-WebUISettings" };
				IEnumerator enumerator = webuiSettingsContainer.GetEnumerator();
				try
				{
					if (enumerator.MoveNext())
						return;
				}
				finally
				{
					(enumerator as IDisposable)?.Dispose();
				}

				// Named after a new GUID in braces format, so each created object gets a distinct
				// cn.
				IAdmWebInterfaceService webService =
					(IAdmWebInterfaceService)webuiSettingsContainer.Create(
					"adm-WebUISettings",
					"cn=" + Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture));

				// Trimmed first, then a trailing Default.aspx is removed without regard to case.
				// For example, "/ui/Default.aspx" becomes "/ui/".
				string basePath = initContext.WebInterfaceUrl.Trim();
				if (basePath.EndsWith("Default.aspx", StringComparison.OrdinalIgnoreCase))
					basePath = basePath.Substring(0,
						basePath.Length - "Default.aspx".Length);

				webService.ApplicationBaseUri = basePath;
				((IADs)webService).SetInfo();
			}
			catch (Exception ex)
			{
				// Failures are only logged; startup continues without a settings object.
				Logger.Log(LogMessagesService.ErrorRegisterWebUI, new LogMessageOptions { Exception = ex });
			}
		}

		private static void InitExchangeApis(InitializationContext context)
		{
			// The call's result is not awaited here, so installation can continue while
			// ExchangeApiManager and ExchangeConfigurationCache initialize.
			ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.EnsurePSModuleInstalledAsync();
			ExchangeApiManager.Init();
			ExchangeConfigurationCache.Init();
		}

		private static void InitCloudServices(InitializationContext context)
		{
			try
			{
				// Unlike InitializeClientApps, any exception here becomes an
				// InitializationException and aborts startup. M365Initializer runs only after the
				// container exists.
				WellKnownContainerManager.EnsureExistsAndRegistered(
					BackendInfo.GetContainerPath("CloudServices"),
					"adm-CloudServicesContainer", Resources.BackendStrings.CloudServicesContainerDescription,
					"CloudServices");
			}
			catch (Exception ex)
			{
				throw new InitializationException(ExceptionHelper.FormatMessage(Resources.AccessControlStrings.ErrorFailedToCreateContainerTemplate, FormattedMessageUtils.EncloseConfigObjectName("CN=Cloud Services")), ex);
			}

			M365Initializer.Init(context);
		}

		private static void InitReports(InitializationContext context)
		{
			ReportsInitializer.Init();
		}

		private static void InitRuleBasedGroupManager(InitializationContext context)
		{
			RuleBasedGroupManager.Instance.Startup();
		}

		private static void InitRunAsCredentialManager(InitializationContext context)
		{
			RunScriptAsCredentialManager.Instance.Startup(context);
		}

		private static void InitReplicableSecureStorage(InitializationContext context)
		{
			ReplicableSecureStorage.Init(context);
		}


		private static void InitMailSettings(InitializationContext context)
		{
			// The credential manager starts first. After that, a mailSettings section in the
			// executable's configuration file, if present, is copied into MailSettings.
			MailSettingsCredentialManager.Instance.Startup(context);
			System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
			MailSettingsSection mailSettingsConfigSection = null;
			try
			{
				// A failure to read the section is logged and then treated like a missing section.
				mailSettingsConfigSection = config.GetSection("daldalio.adaxes/mailSettings") as MailSettingsSection;
			}
			catch (Exception ex)
			{
				Logger.Log(LogMessagesService.ErrorReadMailSettingsFromConfig, new LogMessageOptions { Exception = ex });
			}
			if (mailSettingsConfigSection != null)
			{
				// failed stays false when no copy was needed. So the section is deleted whether or
				// not data was copied, but never after a failed copy.
				bool failed = false;
				//save the data if the object is empty or
				//it was restored from backup file
				if (mailSettingsConfigSection.RestoredFromBackup || MailSettings.IsEmpty())
				{
					try
					{
						MailSettings settings = new MailSettings();
						settings.InitFromConfigSection(mailSettingsConfigSection);
						settings.Save();
					}
					catch (Exception ex)
					{
						failed = true;
						Logger.Log(LogMessagesService.ErrorMigrateMailSettingsFromConfig, new LogMessageOptions { Exception = ex });
					}
				}
				if (failed == false) // conservative deleting without a new secure storage copy
				{
					try
					{
						mailSettingsConfigSection.Delete();
					}
					catch (Exception ex)
					{
						// A failure to delete the section is only logged.
						Logger.Log(LogMessagesService.ErrorDeleteMailSettingsFromConfig, new LogMessageOptions { Exception = ex });
					}
				}
			}
		}

		private static void RegisterExtendingObjectsTask(InitializationContext context)
		{
			// The cleanup client for orphaned extending objects is registered before
			// ExtendingObjectSynchronizer is initialized.
			TaskManager.Instance.RegisterClient(new DeleteOrphanedExtendingObjectsTaskManagerClient());
			ExtendingObjectSynchronizer.Init(context);
		}

		private static void RegisterRevokeUnusedAuthenticatorApplicationsTask(InitializationContext context)
		{
			TaskManager.Instance.RegisterClient(new RevokeUnusedAuthenticatorApplicationsTaskManagerClient());
		}

		private static void RegisterApprovalRequestTasks(InitializationContext context)
		{
			TaskManager.Instance.RegisterClient(new ApprovalRequestMaintenanceTaskManagerClient());
			TaskManager.Instance.RegisterClient(new PendingApprovalRequestsWarningTaskManagerClient());
		}

		private static void RegisterEntraAppSecretExpiredNotificationTask(InitializationContext context)
		{
			var managerClient = new EntraAppSecretExpirationTaskManagerClient();
			TaskManager.Instance.RegisterClient(managerClient);
			// On shutdown, the client is unregistered before it is disposed, so TaskManager stops
			// using it before it is released.
			ServiceShuttingDown += (_, _) =>
			{
				TaskManager.Instance.UnregisterClient(managerClient);
				managerClient.Dispose();
			};
		}

		private static void LoadLocalConfiguration(InitializationContext context)
		{
			// Runs only on first start, as the first step in the list. A load failure is logged
			// with its message instead of stopping startup.
			if (!context.IsFirstStart) return;
			try
			{
				Utils.Backup.LocalConfigurationPersister.LoadData();
			}
			catch (Exception ex)
			{
				Logger.Log(LogMessagesService.ErrorLoadLocalConfigurationData, ex.Message, new LogMessageOptions { Exception = ex });
			}
		}

		private static void SaveLocalConfiguration()
		{
			try
			{
				// Unlike loading, saving happens on every Shutdown, not only after a first start.
				Utils.Backup.LocalConfigurationPersister.SaveData();
			}
			catch (Exception ex)
			{
				Logger.Log(LogMessagesService.ErrorSaveLocalConfigurationData, ex.Message, new LogMessageOptions { Exception = ex });
			}
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject can be null, in which case the NotAvailable text is used. The
			// exception is wrapped in FatalException only so it can be logged; it is never thrown.
			FatalException fatalEx = new FatalException(ExceptionHelper.FormatMessage(Strings.UnhandledExceptionTemplate, e.ExceptionObject == null ? Strings.NotAvailable : e.ExceptionObject.ToString()));
			Logger.Log(LogMessagesService.UnhandledExceptionId, new LogMessageOptions { Exception = fatalEx });
		}
	}
}

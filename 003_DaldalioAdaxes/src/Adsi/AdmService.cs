/*
 * Represents one remote service instance described by a service connection point, and hands out
 * remote proxies for its sub-services. The constructor takes the host name and binding URIs from
 * the connection point and picks the first "tcp" URI as the base for every remote activation. It
 * then fills the version, configuration set, site, domains and instance id from the connection
 * point's keywords, unless an "Incomplete" keyword is present. In that case EnsureComplete fetches
 * a fresh connection point from the service on first use, and most getters and GetServiceObject
 * call it before reading those fields. Availability is probed with an echo call that times out
 * after one minute, and IsServiceAvailableAsync caches that result for a minute while a
 * thread-pool task refreshes it. CreateInstanceFromHostname builds an instance from a
 * "host[:port]" string and retries each resolved IP address when the first attempt fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Authentication;
using System.Security.Principal;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.ServiceLocation;
using Daldalio.Adaxes.Service.RemoteExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using SA = Daldalio.Adaxes;
using AdsiException = Daldalio.Adaxes.Adsi.Exceptions;
using ScpHelper = Daldalio.Adaxes.ServiceLocation.ServiceConnectionPoint;
using Strings = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents an Adaxes service COM object.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	internal class AdmService : IAdmService6, IAdmService5, IAdmService4,
		IAdmService3, IAdmService2, IAdmService,
		IAdaxesService,
		IAdmServiceObjectProvider, IAdmServiceContext
	{
		#region Internal constructors

		/// <summary>
		/// Creates a new instance of the AdmService class.
		/// </summary>
		public AdmService(ScpHelper scp)
		{
			// A null connection point is rejected up front because every field below is read from
			// it.
			if (scp == null)
			{
				throw new ArgumentNullException("scp");
			}

			this.dnsHostName = scp.DnsName;
			this.bindingUris = new ReadOnlyCollection<string>(scp.BindingInformation);
			// bestBindingUri is readonly and fixed here. If no binding starts with "tcp" it stays
			// null, and every later ActivateRemoteObject call throws ServiceUnavailableException.
			this.bestBindingUri = SelectBestBindingUri(this.bindingUris);

			// The version is parsed before the branch, so even a deferred instance has one; a
			// missing or unparsable keyword gives 0.0.
			var keywords = KeywordsProcessor.Parse(scp.Keywords);

			this.version = ParseVersion(keywords);

			// The mere presence of the "Incomplete" key defers InitFromKeywords, whatever its
			// value; backend, schema and the friendly-name cache stay null until EnsureComplete
			// succeeds.
			if (!keywords.ContainsKey("Incomplete"))
			{
				InitFromKeywords(keywords);
			}
			else
			{
				this.incomplete = true;
			}

			// This runs on both branches, so a connection point without a tcp binding is logged
			// even when it is deferred.
			LogWarningIfNoBindingUri();
		}

		#endregion

		#region Internal properties

		/// <summary>
		/// These context members read the fields directly and never call EnsureComplete. On a
		/// deferred instance they return whatever the fields hold before completion.
		/// </summary>
		string IAdmServiceContext.Host
		{
			get { return DnsHostName; }
		}

		Version IAdmServiceContext.Version
		{
			get { return this.version; }
		}

		Guid IAdmServiceContext.InstanceId
		{
			get { return this.instanceId; }
		}

		Guid IAdmServiceContext.ConfigurationSetId
		{
			get { return this.configurationSetId; }
		}

		/// <summary>
		/// The double cast through object lets the compiler accept a conversion between unrelated
		/// interface types; it fails at run time if the schema object lacks the target interface.
		/// It goes through the public Schema getter, so it triggers completion.
		/// </summary>
		SA.Directory.Schema.IServiceDirectorySchema IAdmServiceContext.Schema
		{
			get { return (SA.Directory.Schema.IServiceDirectorySchema)(object)Schema; }
		}

		bool IAdmServiceContext.LocalServiceContext
		{
			// Always false, because this instance reaches the service only through remoting.
			get { return false; }
		}

		#endregion

		#region IAdmService2 Members

		/// <summary>
		/// Gets the service service backend object.
		/// </summary>
		public IAdmServiceBackend Backend
		{
			get
			{
				// On a deferred instance this may make a remote call and throw
				// ServiceUnavailableException.
				this.EnsureComplete();
				return this.backend;
			}
		}

		/// <summary>
		/// Gets the current service configuration set identifier.
		/// </summary>
		public string ConfigurationSetId
		{
			// "B" formats the GUID in braces. Going through ConfigurationSetGuid triggers
			// completion first.
			get { return ConfigurationSetGuid.ToString("B"); }
		}

		/// <summary>
		/// Gets the service DNS name.
		/// </summary>
		public string DnsHostName
		{
			get { return this.dnsHostName; }
		}

		/// <summary>
		/// Gets the service server schema object.
		/// </summary>
		public IAdmServiceSchema Schema
		{
			get
			{
				this.EnsureComplete();
				return this.schema;
			}
		}

		/// <summary>
		/// Gets the service site friendly name.
		/// </summary>
		public string SiteName
		{
			get
			{
				this.EnsureComplete();
				return this.siteName;
			}
		}

		/// <summary>
		/// Gets the service availability status.
		/// </summary>
		public ADM_SERVICE_STATUS_ENUM Status
		{
			get
			{
				// Maps the outcome of EnsureAvailable to a status. Success gives available,
				// ServiceUnavailableException gives its own status, and a COMException (including
				// the ERROR_DS_UNAVAILABLE one EnsureAvailable passes through) gives unavailable.
				// Any other exception, such as SecureConnectionEstablishException, propagates.
				try
				{
					EnsureAvailable();
					return ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE;
				}
				catch (AdsiException.ServiceUnavailableException ex)
				{
					//EnsureAvailable will throw ServiceUnavailableException when service
					//status is different from AVAILABLE, in such case we return the
					//exception status.
					return ex.ServiceStatus;
				}
				catch (COMException)
				{
					//Remote call via TCP will throw COMException when service 
					//is absent.
					return ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE;
				}
			}
		}

		/// <summary>
		/// Gets the service version string.
		/// </summary>
		public string Version
		{
			get
			{
				return new System.Version(this.version.Major, this.version.Minor,
					Math.Max(this.version.Build, 0), Math.Max(this.version.Revision, 0)).ToString(4);
			}
		}

		/// <summary>
		/// Checks that the service is available and whether the service is properly configured.
		/// </summary>
		public void EnsureAvailable()
		{
			// isAvailable is written back in the finally block, so the cached flag reflects every
			// call, including ones that throw.
			bool isAvailable = false;
			try
			{
				const int networkTimeoutMinutes = 1;
				
				IAdmEchoService admEcho = (IAdmEchoService)
					ActivateRemoteObject(typeof(IAdmEchoService), "EchoService.rem");

				TimeSpan timeout = TimeSpan.FromMinutes(networkTimeoutMinutes);

				// Wait returns false when no echo arrives within the one-minute timeout, and that
				// is reported as unavailable.
				Task<string> heloTask = admEcho.EchoAsync(DnsHostName);

				try
				{
					if (!heloTask.Wait(timeout))
					{
						throw new AdsiException.ServiceUnavailableException(
							ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE);
					}
				}
				catch (AggregateException aex)
				{
					// Wait wraps remote failures in AggregateException; GetBaseException unwraps
					// the innermost one.
					var iex = aex.GetBaseException();

					// A RemoteInvocationException falls back to the synchronous Echo. If that also
					// fails, its exception reaches the outer handlers below.
					if (iex is RemoteInvocationException)
					{
						//For backward compatibility.
						//While echo request is not implemented at service side, 
						//call the service echo synchronously. 
#pragma warning disable MA0075 // Do not use blocking calls in an async method
						admEcho.Echo(DnsHostName);
#pragma warning restore MA0075 // Do not use blocking calls in an async method
					}
					else
					{
						// Rethrowing the inner exception lets the outer catch blocks match on its
						// real type, such as HostBannedException or InvalidCredentialException.
						throw iex;
					}
				}

				// The echo was answered, so the flag is set before EnsureComplete. A failure to
				// complete still leaves the cached flag true, even though the exception
				// propagates.
				isAvailable = true;

				EnsureComplete();
				return;
			}
			catch (HostBannedException hbex)
			{
				// A banned host is reported as unavailable, carrying the ban message.
				throw new AdsiException.ServiceUnavailableException(hbex.Message,
					ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE);
			}
			catch (AdsiException.ServiceUnavailableException)
			{
				// ServiceUnavailableException, from the timeout or from EnsureComplete, must pass
				// unchanged; otherwise the general catch below would wrap it a second time.
				throw;
			}
			catch (InvalidCredentialException e)
			{
				// Rejected credentials are wrapped with the host and current user name, logged,
				// and thrown instead of being reported as plain unavailability.
				var newEx = new AdsiException.SecureConnectionEstablishException(
					ExceptionHelper.FormatMessage(Resources.AdsiStrings.ErrorSecureConnectionEstablishTemplate,
					DnsHostName, AdaxesEnvironment.CurrentUsername), e);
				Logger.Log(LogMessagesAdsi.ErrorSecureConnectionEstablish, DnsHostName, AdaxesEnvironment.CurrentUsername,
					new LogMessageOptions { Exception = newEx });
				throw newEx;
			}
			catch (Exception ex)
			{
				COMException comEx = ex as COMException;
				// A COMException with ERROR_DS_UNAVAILABLE passes through untouched. Every other
				// failure is wrapped as ServiceUnavailableException carrying the original message.
				if (comEx != null && comEx.ErrorCode == ComHresult.FromWin32((int)ErrorCode.ERROR_DS_UNAVAILABLE))
				{
					//Pass this exception through.
					throw;
				}

				throw new AdsiException.ServiceUnavailableException(
					FormattedMessageUtils.EnsureAccuracy(ExceptionHelper.FormatMessage(Resources.AdsiStrings.ErrorCheckServiceAvailabilityTemplate, DnsHostName, ex.Message)),
					ex);
			}
			finally
			{
				// The result object doubles as the lock, so this write is serialized with
				// IsServiceAvailableAsync.
				lock (ensureAvailableResult)
				{
					this.ensureAvailableResult.IsAvailable = isAvailable;
				}
			}
		}

		/// <summary>
		/// Checks if Adaxes version is acceptable to work with.
		/// </summary>
		public void EnsureVersionsCompatible()
		{
			// A missing or unparsable version keyword gives 0.0 here, which fails the check unless
			// the required minimum is 0.0 as well.
			if (this.version < MinRequiredVersionInfo.Version)
			{
				throw AdsiException.ServiceUnavailableException.CreateVersionIncompatibleException(
					string.Format(CultureInfo.CurrentCulture,
						Resources.RemotingStrings.ErrorConnectToServiceVersionIsOlder, "2025.1"));
			}
		}

		public IAdmServiceSessions GetSessions(string dnsHostnameArg, string usernameArg, string passwordArg)
		{
			// A direct pass-through to the remote sessions manager, with no completion or version
			// check.
			IAdmServiceSessionsManager sessionManager = (IAdmServiceSessionsManager)ActivateRemoteObject(
				typeof(IAdmServiceSessionsManager), "SessionManager.rem");

			return sessionManager.GetCurrentSessions(dnsHostnameArg, usernameArg, passwordArg);
		}

		#region ManagedDomains

		public IADsCollection GetManagedDomains()
		{
			IAdmManagedDomainInfoFactory factory = (IAdmManagedDomainInfoFactory)ActivateRemoteObject(
				typeof(IAdmManagedDomainInfoFactory), "ConfigurationInfoFactory.rem");

			ICollection<IAdmManagedDomainInfo> managedDomains;
			try
			{
				// Reading this property is the remote call. A socket failure is turned into a
				// DirectoryComException with ERROR_DS_UNAVAILABLE so callers see the same error as
				// for an absent service.
				managedDomains = factory.ManagedDomainsInfo;
			}
			catch (SocketException socketException)
			{
				throw new AdsiException.DirectoryComException(
					ExceptionHelper.FormatMessage(Resources.AdsiStrings.ErrorServiceUnavailableTemplate, dnsHostName),
					ComHresult.FromWin32((int)ErrorCode.ERROR_DS_UNAVAILABLE), socketException);
			}

			var managedDomainsCollection = new AdsCollection();
			foreach (var value in managedDomains)
			{
				// Each domain info is stored under its Name.
				managedDomainsCollection.InnerDictionary.Add(value.Name, value);
			}

			return managedDomainsCollection;
		}

		#endregion

		public IAdmServiceNoticeBoard GetNoticeBoard()
		{
			// GetServiceObject completes the instance before activating the notice board manager.
			return (IAdmServiceNoticeBoard)GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_NOTICEBOARD);
		}

		#endregion

		#region IAdmService3 Members

		/// <summary>
		/// Tests service availability checking a flag stored in this object.
		/// No service accesses is perfromed. Availability state of the service
		/// is updated in background with asynchronous calls.
		/// While the check is in progress or the stored state is outdated,
		/// a COM exception will be thrown.
		/// </summary>
		/// <returns>The last known availability state.</returns>
		public bool IsServiceAvailableAsync()
		{
			// The check-and-mark step runs under the lock, so at most one background check is
			// started at a time.
			lock (ensureAvailableResult)
			{
				if (this.ensureAvailableResult.IsGoing)
				{
					// While a check is running, callers get the pending COM exception rather than
					// a stale answer.
					throw new ComExceptionBuilder(PendingHresult, null).CreateException();
				}
				else if (this.ensureAvailableResult.IsUpToDate())
				{
					return this.ensureAvailableResult.IsAvailable;
				}

				// The running mark is set inside the lock before the task starts, so concurrent
				// callers already see pending.
				this.ensureAvailableResult.IsGoing = true;
			}

			// Every exception becomes a false result here, so the task always reaches the block
			// that clears IsGoing.
			Task.Run(delegate
			{
				bool isAvailable;
				try
				{
					EnsureAvailable();
					isAvailable = true;
				}
				catch (Exception)
				{
					isAvailable = false;
				}

				lock (ensureAvailableResult)
				{
					// Only this path stamps LastCheck. Direct EnsureAvailable calls update the
					// flag without renewing its age.
					ensureAvailableResult.LastCheck = DateTime.Now;
					ensureAvailableResult.IsGoing = false;
					ensureAvailableResult.IsAvailable = isAvailable;
				}
			});

			// The caller that started the check also gets pending and has to poll again for the
			// result.
			throw new ComExceptionBuilder(PendingHresult, null).CreateException();
		}

		public object OpenObject(string pathArg, string usernameArg, string passwordArg, int authOptions)
		{
			EnsureVersionsCompatible();

			IAdmObjectFactoryComposite factory = ActivateAdmObjectFactory();

			// The client time zone is swapped in for GetObject and restored in finally, even if
			// GetObject throws. SetClientTimeZone returns the zone it replaced.
			TimeZoneInfo previousTimeZone = ClientTimeZoneMarshaller.SetClientTimeZone(TimeZoneInfo.Local);
			try
			{
				return factory.GetObject(pathArg, usernameArg, passwordArg, authOptions);
			}
			finally
			{
				ClientTimeZoneMarshaller.SetClientTimeZone(previousTimeZone);
			}
		}

		public IAdmConfigurationQueries GetConfigurationQueries()
		{
			return (IAdmConfigurationQueries)GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ADAXESCONFIGQUERIES);
		}

		public IAdmExchangeQueries GetExchangeQueries()
		{
			return (IAdmExchangeQueries)GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EXCHANGEQUERIES);
		}

		public IAdmSelfPasswordResetManager CreateSelfPasswordResetManager(string userNameArg, string uiHostnameArg, out string cookieArg)
		{
			// The manager factory supplies the cookie through the out parameter;
			// GetSelfPasswordResetManager later takes it to find the same manager.
			return GetSelfPasswordResetManagerFactory().CreateManager(userNameArg, uiHostnameArg, out cookieArg);
		}

		public IAdmSelfPasswordResetManager GetSelfPasswordResetManager(string cookieArg)
		{
			return GetSelfPasswordResetManagerFactory().GetManager(cookieArg);
		}

		public IAdmUsernameOps GetUsernameOps()
		{
			return (IAdmUsernameOps)GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_USERNAMEOPS);
		}
		#endregion

		#region IAdmService4 members

		public IAdmSelfPasswordResetManagerFactory GetSelfPasswordResetManagerFactory()
		{
			return (IAdmSelfPasswordResetManagerFactory)GetServiceObject(
				ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_SPRMANAGERFACTORY);
		}

		#endregion

		#region IAdmService5 members

		public DateTime CurrentDateTime
		{
			get
			{
				// An incompatible version throws, but any remote failure falls back to the local
				// clock.
				EnsureVersionsCompatible();

				try
				{
					return ((IServiceDateTime)ActivateRemoteObject(typeof(IServiceDateTime),
						"ServiceDateTime.rem"))
						.CurrentDateTime;
				}
				catch (Exception)
				{
					return DateTime.Now;
				}
			}
		}

		public string InstanceId
		{
			// Braced GUID format, using the invariant culture.
			get { return this.instanceId.ToString("B", CultureInfo.InvariantCulture); }
		}

		public IAdmLogonSession CreateLogonSession(string usernameArg, string passwordArg)
		{
			EnsureVersionsCompatible();

			// This may be the thread's localhost override rather than a remote proxy; see
			// ActivateAdmObjectFactory.
			IAdmLogonSessionFactory factory = ActivateAdmObjectFactory();

			try
			{
				// The ping only probes whether the service supports logon sessions. Any failure is
				// reported as NotSupportedException naming the host.
				factory.PingIAdmLogonSessionFactory();
			}
			catch (Exception)
			{
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					Strings.AdaxesServiceNotSupportFeatureTemplate, this.DnsHostName));
			}

			return factory.CreateLogonSession(usernameArg, passwordArg);
		}

		public object OpenObject2(string pathArg, IAdmLogonSession logonSessionArg, bool useFastBindArg)
		{
			// The arguments are validated before the version check, so bad input fails without any
			// remote call.
			ExceptionHelper.ThrowIfNullOrEmpty(pathArg, "pathArg");

			if (logonSessionArg == null)
			{
				throw new ArgumentNullException("logonSessionArg");
			}

			EnsureVersionsCompatible();

			IAdmObjectFactory2 factory = ActivateAdmObjectFactory();

			try
			{
				// Both a RemoteException from the ping and an InvalidCastException from the proxy
				// mean the service lacks this factory interface, and both map to
				// NotSupportedException.
				factory.PingIAdmObjectFactory2();
			}
			catch (RemoteException)
			{
				//Empty method is just not implemented by old Adaxes versions.
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					Strings.AdaxesServiceNotSupportFeatureTemplate, this.DnsHostName));
			}
			catch (InvalidCastException)
			{
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					Strings.AdaxesServiceNotSupportFeatureTemplate, this.DnsHostName));
			}

			var result = factory.GetObject(pathArg, logonSessionArg, useFastBindArg);

			return result;
		}

		#endregion

		#region IAdmServiceObjectProvider Members

		public bool Configured
		{
			get
			{
				// Only a true answer is cached. A false answer causes a new remote query on the
				// next read.
				if (!this.configured)
				{
					this.configured = IsConfigured();
				}

				return this.configured;
			}
		}

		public Guid ConfigurationSetGuid
		{
			get
			{
				this.EnsureComplete();
				return this.configurationSetId;
			}
		}

		public bool Incomplete
		{
			get
			{
				// True whenever completion fails with ServiceUnavailableException, not only when
				// the instance was deferred. A complete instance returns false without a remote
				// call.
				try
				{
					this.EnsureComplete();
					return false;
				}
				catch (AdsiException.ServiceUnavailableException)
				{
					return true;
				}
			}
		}

		public ICollection<string> LastKnownActiveManagedDomains
		{
			get
			{
				this.EnsureComplete();
				// The array comes from splitting the keyword on single spaces, so consecutive
				// spaces give empty entries.
				return this.managedDomainsFromScp;
			}
		}

		public object ActivateRemoteObject(Type objectType, string objectPartUri)
		{
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(objectPartUri, "objectPartUri");

			// Null or empty means no tcp binding was offered, so no URI can be formed.
			if (string.IsNullOrEmpty(this.bestBindingUri))
			{
				throw new AdsiException.ServiceUnavailableException(Resources.AdsiStrings.ErrorClientServerRemotingChannels);
			}

			var path = this.bestBindingUri + objectPartUri;

			return RemotingClientProvider.Instance.GetRemoteObject(path, objectType);
		}

		public object GetServiceObject(ADM_SERVICEOBJECTID_ENUM objectIdArg)
		{
			// Completion happens first for every id, including ids that need nothing beyond the
			// binding URI.
			EnsureComplete();

			switch (objectIdArg)
			{
				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_NOTICEBOARD:
					var objectManagementProvider = (IAdmServiceNoticeBoardManager)
						ActivateRemoteObject(typeof(IAdmServiceNoticeBoardManager), "NoticeBoardManager.rem");
					return objectManagementProvider.NoticeBoard;

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ADAXESCONFIGQUERIES:
					return ((IQueriesObjectsFactory)ActivateRemoteObject(
						typeof(IQueriesObjectsFactory), "QueriesObjectsFactory.rem")).ConfigurationQueries;

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EXCHANGEQUERIES:
					return ((IQueriesObjectsFactory)ActivateRemoteObject(
						typeof(IQueriesObjectsFactory), "QueriesObjectsFactory.rem")).ExchangeQueries;

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_SPRMANAGERFACTORY:
					return ((IRemoteObjectProvider<IAdmSelfPasswordResetManagerFactory>)
						ActivateRemoteObject(typeof(IRemoteObjectProvider<IAdmSelfPasswordResetManagerFactory>),
							"SelfPasswordResetManagerFactory.rem")).GetInstance();

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_USERNAMEOPS:
					
					return ((IRemoteObjectProvider<IAdmUsernameOps>)
						ActivateRemoteObject(typeof(IRemoteObjectProvider<IAdmUsernameOps>),
							"UsernameOpsManager.rem")).GetInstance();

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MULTIFACTORAUTHQUERIES:
					return ((IQueriesObjectsFactory)ActivateRemoteObject(
						typeof(IQueriesObjectsFactory), "QueriesObjectsFactory.rem")).MultifactorAuthenticationQueries;

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_AUTHPROVIDER:
					return ((IRemoteObjectProvider<IAuthenticationManager>)
						ActivateRemoteObject(typeof(IRemoteObjectProvider<IAuthenticationManager>),
							"AuthenticationManagerProvider.rem")).GetInstance();

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_APPROVALREQUESTOPS:
					return ((IRemoteObjectProvider<IApprovalRequestOps>)
						ActivateRemoteObject(typeof(IRemoteObjectProvider<IApprovalRequestOps>),
							"ApprovalRequestOpsManager.rem")).GetInstance();
				
				// This id returns the object factory itself, which may be the thread's localhost
				// override.
				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_LEGACYSAMLAUTHPROVIDER:
					return ActivateAdmObjectFactory();
				
				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_RULEBASEDGROUPQUERIES:
					return ((IQueriesObjectsFactory)ActivateRemoteObject(
						typeof(IQueriesObjectsFactory), "QueriesObjectsFactory.rem")).RuleBasedGroupQueries;
				
				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS:
					return ((IRemoteObjectProvider<IAdmManagedDomainsOps>)
						ActivateRemoteObject(typeof(IRemoteObjectProvider<IAdmManagedDomainsOps>),
							"ManagedDomainsOps.rem")).GetInstance();

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ATTRFRIENDLYNAMES:
					// A local cache created by InitFromKeywords, not a remote object.
					return attrFriendlyNamesCache;

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_DIRECTORYOBJECTREQUIREMENTSFACTORY:
					return ((IRemoteObjectProvider<IAdmDirectoryObjectRequirementsFactory>)
						ActivateRemoteObject(typeof(IRemoteObjectProvider<IAdmDirectoryObjectRequirementsFactory>),
						"DirectoryObjectRequirementsFactory.rem")).GetInstance();

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EDITVALUESSESSIONPROVIDER:
					return(IEditDirectoryValuesSessionProvider)ActivateRemoteObject(
						typeof(IEditDirectoryValuesSessionProvider), "EditDirectoryValueSessionProvider.rem");

				case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_APIDISPATCHERFACTORY:
					return (IServiceApiDispatcherFactory)ActivateRemoteObject(
						typeof(IServiceApiDispatcherFactory), "ServiceApiDispatcherFactory.rem");

				default:
					// Any id not listed above throws the not-supported exception for this host.
					throw ServiceNotSupportFeatureException.CreateFor(DnsHostName);
			}
		}

		public override string ToString()
		{
			// SiteName and ConfigurationSetId both call EnsureComplete, so on a deferred instance
			// this may make a remote call and throw.
			return string.Format(CultureInfo.InvariantCulture, "{0}@{1}<{2}>:{3}",
				this.DnsHostName, this.SiteName, this.ConfigurationSetId, this.bestBindingUri);
		}

		#endregion

		#region Internal methods

		internal static AdmService CreateInstanceFromHostname(string admServerId)
		{
			// The first attempt uses the string as given. On DirectoryComException the host is
			// resolved and each address is tried in turn.
			try
			{
				return CreateInstanceFromHostnameCore(admServerId);
			}
			catch (AdsiException.DirectoryComException)
			{
				//Retry for IPv6.
				var hostPort = HostPort.Parse(admServerId);

				// A host that is already an IP literal has nothing to resolve, so the original
				// error is rethrown.
				if (IPAddress.TryParse(hostPort.Host, out _))
				{
					throw;
				}

				var hosts = new List<IPAddress>();
				// For "localhost", addresses of the computer's fully qualified name are tried
				// before those of "localhost" itself.
				if (StringComparer.OrdinalIgnoreCase.Equals(hostPort.Host, "localhost"))
				{
					try
					{
						hosts.AddRange(Dns.GetHostAddresses(AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName));
					}
					catch (Exception)
					{
						//NB: Ignore exception.
					}
				}

				// Resolution failures are ignored. An empty list falls through to rethrowing the
				// original exception.
				try
				{
					hosts.AddRange(Dns.GetHostAddresses(hostPort.Host));
				}
				catch (Exception)
				{
					//NB: Ignore exception.
				}

				foreach (IPAddress host in hosts)
				{
					try
					{
						var hostCorrected = host.ToString();
						// IPv6 addresses are bracketed so HostPort.Parse stops at ']' instead of
						// splitting on the address's own colons. For example, fe80::1 with port
						// 8000 becomes "[fe80::1]:8000".
						if (host.AddressFamily == AddressFamily.InterNetworkV6)
						{
							hostCorrected = "[" + hostCorrected + "]";
						}

						var correctedAdmServerId = new HostPort(hostCorrected, hostPort.Port).ToString();
						return CreateInstanceFromHostnameCore(correctedAdmServerId);
					}
					catch (AdsiException.DirectoryComException)
					{}
				}

				// When every address fails, the first attempt's exception is rethrown.
				throw;
			}
		}

		private static AdmService CreateInstanceFromHostnameCore(string admServerId)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(admServerId, "admServerId");

			string buri;
			// Without a port, 54782 is appended: "srv" becomes "srv:54782".
			if (!HostPort.Parse(admServerId).Port.HasValue)
			{
				buri = new HostPort(admServerId, 54782).ToString();
			}
			else
			{
				buri = admServerId;
			}

			// The trailing slash lets remote part names be appended directly.
			var bestBindingUri = "tcp://" + buri + "/";

			var path = bestBindingUri + "ConfigurationInfoFactory.rem";
			var configInfoProvider = RemotingClientProvider.Instance
				.GetRemoteObject<IServiceConnectionPointFactory>(path);

			try
			{
				return new AdmService(configInfoProvider.GetConnectionPoint());
			}
			catch (AdsiException.ServiceUnavailableException e)
			{
				// In these three states the service answers, but its connection point is not
				// available yet. A minimal connection point is built with the "Incomplete"
				// keyword, so the fields are fetched later by EnsureComplete.
				if (e.ServiceStatus == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING ||
					e.ServiceStatus == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING ||
					e.ServiceStatus == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH)
				{
					//Service is running (and all port are free),
					//but corresponding scp still doesn't exist.
					var scp = new ScpHelper();

					// Only the host part is kept; a bracketed IPv6 host keeps its brackets.
					scp.DnsName = HostPort.Parse(admServerId).Host;
					scp.BindingInformation.Add(bestBindingUri);

					var kwds = new Dictionary<string, string>();
					kwds.Add("Incomplete", null);
					// The keywords are written into the connection point so the constructor parses
					// them back and sees "Incomplete".
					KeywordsProcessor.Assemble(kwds, scp.Keywords);

					return new AdmService(scp);
				}
				else
				{
					throw;
				}
			}
			catch (InvalidCredentialException)
			{
				// Authentication failures propagate unchanged instead of becoming the generic
				// error below, which callers treat as a reason to retry other addresses.
				throw;
			}
			catch (AuthenticationException)
			{
				throw;
			}
			catch (Exception)
			{
				//NB: Ignore exception.
			}

            // Every other failure ends here as DirectoryComException, the type
            // CreateInstanceFromHostname catches to retry with resolved addresses.
            throw new AdsiException.DirectoryComException(
				ExceptionHelper.FormatMessage(Resources.AdsiStrings.ErrorServiceUnavailableTemplate,
					admServerId),
				ComHresult.FromWin32((int)ErrorCode.ERROR_DS_UNAVAILABLE));
		}

		internal static IDisposable SetObjectFactoryForLocalhost(IAdmObjectFactoryComposite objectFactory)
		{
			// Replaces any earlier override on the calling thread. Disposing the returned handle
			// clears it again.
			return localhostObjectFactory = new ObjectFactoryForLocalhostControlPrivate(objectFactory);
		}

		#endregion

		#region Private methods

		private static string SelectBestBindingUri(ReadOnlyCollection<string> uris)
		{
			foreach (string uri in uris)
			{
				// Ordinal and case-sensitive; the first tcp URI in the collection order wins.
				if (uri.StartsWith("tcp", StringComparison.Ordinal))
				{
					return uri;
				}
			}

			return null;
		}

		private static Version ParseVersion(IDictionary<string, string> keywords)
		{
			// A missing or unparsable "Instance.Version" gives 0.0 rather than throwing.
			if (keywords.TryGetValue("Instance.Version", out string verStr))
			{
				if (System.Version.TryParse(verStr, out Version verObj))
				{
					return verObj;
				}
			}

			return new Version(0, 0);
		}

		private void LogWarningIfNoBindingUri()
		{
			if (this.bestBindingUri == null)
			{
				var bindings = string.Join(", ",
					this.bindingUris.Select(x =>
					{
						var i = x.IndexOf(":", StringComparison.Ordinal);
						return i != -1 ? x.Substring(0, i) : x;
					}).ToArray());

				Logger.Log(LogMessagesAdsi.ErrorClientChannelsDoNotMatchServerChannels, new object[] { this.DnsHostName,
					"tcp", bindings });
			}
		}

		private void EnsureComplete()
		{
			// The fast path reads the flag without the lock. Once completion succeeds, no further
			// remote calls are made.
			if (!this.incomplete)
			{
				return;
			}

			IDictionary<string, string> keywords;
			string dnsName;
			try
			{
				// The remote fetch runs outside the lock, so two threads may both fetch; only the
				// first to take the lock applies its result.
				var configInfoProvider = (IServiceConnectionPointFactory)ActivateRemoteObject(
					typeof(IServiceConnectionPointFactory), "ConfigurationInfoFactory.rem");

				var scp = configInfoProvider.GetConnectionPoint();

				dnsName = scp.DnsName;
				keywords = KeywordsProcessor.Parse(scp.Keywords);
			}
			catch (Exception e)
			{
				// Any failure is wrapped as unavailable. The flag stays set, so the next call
				// tries again.
				throw new AdsiException.ServiceUnavailableException(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE, e);
			}

			lock (this.initLock)
			{
				// The second check under the lock keeps a thread that lost the race from running
				// InitFromKeywords again.
				if (!this.incomplete)
				{
					return;
				}

				// The host name is replaced by the one the service reports. If InitFromKeywords
				// throws, the flag stays set.
				this.dnsHostName = dnsName;
				InitFromKeywords(keywords);

				this.incomplete = false;
			}
		}

		private IAdmObjectFactoryComposite ActivateAdmObjectFactory()
		{
			IAdmObjectFactoryComposite factory;
			// The override is used only if this thread set one and this instance's host equals the
			// computer's fully qualified name, compared case-insensitively. A disposed handle
			// yields null, which falls back to the remote factory.
			if (localhostObjectFactory != null
				&& StringComparer.OrdinalIgnoreCase.Equals(AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, this.dnsHostName))
			{
				factory = localhostObjectFactory.ObjectFactory;
				if (factory != null)
				{
					return factory;
				}
			}

			factory = (IAdmObjectFactoryComposite)ActivateRemoteObject(
				typeof(IAdmObjectFactoryComposite), "ObjectFactory.rem");

			return factory;
		}

		private void InitFromKeywords(IDictionary<string, string> keywords)
		{
			try
			{
				// A missing key throws KeyNotFoundException, and a malformed GUID throws
				// FormatException. Both are turned into one ArgumentException about unparsable
				// connection point data.
				this.configurationSetId = new Guid(keywords["Instance.ConfigurationSet"]);
				this.siteName = keywords["Instance.Site"];
				this.managedDomainsFromScp = keywords["Instance.ManagedDomains"].Split(' ');
				this.instanceId = new Guid(keywords["Instance.Id"]);
				// The version is parsed again, so a deferred instance picks up the version from
				// the fetched keywords.
				this.version = ParseVersion(keywords);
			}
			catch (Exception e)
			{
				throw new ArgumentException(Resources.ServiceLocationStrings.ErrorCantParseScpInfo, "keywords", e);
			}

			// These objects are built only after every field parsed, and each receives this
			// instance.
			this.backend = new AdmServiceBackend(this, keywords);
			this.schema = new AdmServiceSchema(this);
			this.attrFriendlyNamesCache = new AttributeFriendlyNamesClientCache(this, null);
		}

		private bool IsConfigured()	
		{
			try
			{
				// Same remote part as the connection point factory, viewed through
				// IAdmServiceConfigured. A RemoteInvocationException is turned into the
				// not-supported exception.
				return ((IAdmServiceConfigured)ActivateRemoteObject(typeof(IAdmServiceConfigured),
					"ConfigurationInfoFactory.rem")).Configured;
			}
			catch (RemoteInvocationException)
			{
				//For backward compatibility - old Adaxes versions don't provide support for such check.
				throw ServiceNotSupportFeatureException.CreateFor(this.dnsHostName);
			}
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Returned for both "check in progress" and "check just started".
		/// </summary>
		private const int PendingHresult = unchecked((int)0x8000000A);

		/// <summary>
		/// Also serves as the lock object for its own fields.
		/// </summary>
		private readonly EnsureAvailableResult ensureAvailableResult = new EnsureAvailableResult();

		private Guid configurationSetId;
		private string dnsHostName;
		private string siteName;
		private Version version;
		private readonly ReadOnlyCollection<string> bindingUris;
		private string[] managedDomainsFromScp;
		private readonly string bestBindingUri;
		private Guid instanceId;

		private readonly object initLock = new object();

		private IAdmServiceBackend backend;
		private IAdmServiceSchema schema;
		private AttributeFriendlyNamesClientCache attrFriendlyNamesCache;

		/// <summary>
		/// True until EnsureComplete succeeds; set only by the constructor.
		/// </summary>
		private bool incomplete;
		private bool configured;

		/// <summary>
		/// Each thread has its own override; other threads see null.
		/// </summary>
		[ThreadStatic]
		private static ObjectFactoryForLocalhostControlPrivate localhostObjectFactory;

		#endregion

		#region Private types

		/// <summary>
		/// Holds results of calls to the EnsureAvailable method.
		/// </summary>
		private class EnsureAvailableResult
		{
			/// <summary>
			/// One minute, the window within which a cached availability result counts as fresh.
			/// </summary>
			private static readonly TimeSpan expirationLimit = new TimeSpan(0, 1, 0);

			public bool IsAvailable 
			{ 
				get { return this.isAvailable; }
				set { this.isAvailable = value; } 
			}

			public DateTime LastCheck
			{
				get { return this.lastCheck; }
				set { this.lastCheck = value; }
			}

			public bool IsGoing
			{
				get { return this.isGoing; }
				set { this.isGoing = value; }
			}

			public bool IsUpToDate()
			{
				// A new result has LastCheck at DateTime.MinValue, so it is stale until the first
				// background check stamps it. Local time is used on both sides.
				return this.LastCheck.Add(expirationLimit) >= DateTime.Now;
			}

			private bool isAvailable;
			private DateTime lastCheck;
			private bool isGoing;
		}

		private sealed class ObjectFactoryForLocalhostControlPrivate : IDisposable
		{
			public ObjectFactoryForLocalhostControlPrivate(IAdmObjectFactoryComposite objectFactory)
			{
				this.objectFactory = objectFactory;
			}

			public void Dispose()
			{
				// The thread-static field is cleared only if this handle is still the current one
				// on the calling thread.
				if (object.ReferenceEquals(localhostObjectFactory, this))
				{
					localhostObjectFactory = null;
				}

				// Nulling the factory makes any lingering reference return null, so
				// ActivateAdmObjectFactory falls back to the remote factory.
				this.objectFactory = null;
			}

			public IAdmObjectFactoryComposite ObjectFactory
			{
				get { return this.objectFactory; }
			}

			/// <summary>
			/// volatile makes the nulling in Dispose visible to threads still holding this handle.
			/// </summary>
			private volatile IAdmObjectFactoryComposite objectFactory;
		}


		/// <summary>
		/// Splits a "host[:port]" string and rebuilds it, treating a bracketed IPv6 host as a
		/// single unit.
		/// </summary>
		private class HostPort
		{
			public string Host { get; }
			public int? Port { get; }

			public HostPort(string host, int? port)
			{
				this.Host = host;
				this.Port = port;
			}

			public override string ToString()
			{
				// With a port the result is "host:port", for example "srv:80"; without one only
				// the host is returned.
				if (this.Port != null)
				{
					return $"{this.Host}:{this.Port}";
				}

				return this.Host;
			}

			public static HostPort Parse(string admServerId)
			{
				// Scans from the end for the last colon and stops at ']', so colons inside
				// brackets are never treated as the separator. "[::1]:8000" gives host "[::1]" and
				// port 8000, while "[::1]" stays whole with no port.
				int colonPos = -1;
				for (int i = admServerId.Length - 1; i >= 0; i--)
				{
					if (admServerId[i] == ':')
					{
						colonPos = i;
						break;
					}
					else if (admServerId[i] == ']')
					{
						break;
					}
				}

				if (colonPos == -1)
				{
					return new HostPort(admServerId, null);
				}

				string domain = admServerId.Substring(0, colonPos);

				// Text after the colon that is not a number still cuts off the host but leaves the
				// port null: "srv:abc" gives host "srv" and no port.
				if (int.TryParse(admServerId.Substring(colonPos + 1), out int port))
				{
					return new HostPort(domain, port);
				}
				else
				{
					return new HostPort(domain, null);
				}
			}
		}
		#endregion
	}
}

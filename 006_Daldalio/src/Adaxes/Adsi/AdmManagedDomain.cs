using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.ServerInfo;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi
{
	#region Class AdmManagedDomain

	/// <summary>
	/// The object represents a single managed domain.
	/// </summary>
	[DirectoryObjectType("adm-ManagedDomain")]
	public class AdmManagedDomain : AdmContainer,
		IAdmManagedDomain, IAdmManagedDomainExchangeOps, IAdmManagedDomainLyncOps,
		IManagedDomain
	{
		internal const string SyncRootRdn = "CN=Sync Root";

		private const int ErrorDsUnwillingToPerform = 8245;

		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmManagedDomainPipelined), typeof(IAdmManagedDomain));

		/// <summary>
		/// The handlers are shared by all instances, so they must hold no per-object data.
		/// Per-write data goes through the context state.
		/// </summary>
		private static readonly CustomPropertyHandlerCollection customPropertyHandlers = new CustomPropertyHandlerCollection(new CustomPropertyHandler[] {
				new AdmManagedDomainStatusPropertyHandler(),
				new AdmDefaultLocationsPropertyHandler(),
				new SyncDataOwnerPropertiesHandler(),
				new CredentialPropertiesHandler()
			});

		private static readonly HashSet<string> onPremiseOnlyProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"adm-SslUsage",
		};

		private static readonly HashSet<string> azureADOnlyProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"adm-DefaultLocations",
			"adm-DomainSyncedObjectManagement",
			"adm-SyncDataIntervalSec",
			"adm-SyncDataOwnerPermanent",
			"adm-SyncDataOwner",
			"adm-DomainNationalCloud",
			"adm-DomainTenantId",
		};

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmManagedDomain"/> class for creating object inside Adaxes service infrastructure.
		/// </summary>
		public AdmManagedDomain()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmManagedDomain"/> class based on object info and search results.
		/// </summary>
		/// <param name="objectInfo">Object info.</param>
		/// <param name="entry">Object search presentation.</param>
		public AdmManagedDomain(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
		{
		}

		#region IManagedDomain members

		/// <summary>
		/// Gets <see cref="AdmObjectTypeInfo"/> for this object.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

		/// <summary>
		/// Gets or sets domain type: On-Premises or Azure AD.
		/// </summary>
		public DirectoryType DomainType
		{
			get => AdmManagedDomainHelper.GetDomainType(this);
			set => AdmManagedDomainHelper.SetDomainType(this, value);
		}

		/// <summary>
		/// Gets display name of registered domain in SoDA format ({name in DNS server} or {display name}.onmicrosoft.com).
		/// </summary>
		public string DisplayName
		{
			get => AdmManagedDomainHelper.GetDisplayName(this);
			set => AdmManagedDomainHelper.SetDisplayName(this, value);
		}

		/// <summary>
		/// Gets status of the managed domain.
		/// </summary>
		public ADM_MANAGEDDOMAINSTATUS_ENUM Status => (ADM_MANAGEDDOMAINSTATUS_ENUM)Get("adm-ManagedDomainStatus");

		/// <summary>
		/// Gets logon name of credential used for connection to the managed domain.
		/// </summary>
		public string LogonName
		{
			get
			{
				var domain = GetManagedDomain(this);
				var credential = domain.GetCredential(false);
				// Without a credential or a logon name this returns an empty string, never null.
				if (credential == null || string.IsNullOrEmpty(credential.LogonName))
				{
					return string.Empty;
				}
				return credential.LogonName;
			}
		}

		/// <summary>
		/// Gets an array of UPN suffixes registered in the managed domain.
		/// This property is only applicable to Azure AD domains.
		/// </summary>
		public string[] UpnSuffixes => GetManagedDomain(this).UpnSuffixes;

		/// <summary>
		/// Gets the default UPN suffix used for the managed domain.
		/// This property is only applicable to Azure AD domains.
		/// </summary>
		public string DefaultUpnSuffix => GetManagedDomain(this).DefaultUpnSuffix;

		/// <summary>
		/// Gets or sets the SSL usage mode when connecting to the on-premise Active Directory domain.
		/// </summary>
		public ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM SslUsage
		{
			get => AdmManagedDomainHelper.GetSslUsage(this);
			set => AdmManagedDomainHelper.SetSslUsage(this, value);
		}

		/// <summary>
		/// Registers an on-premise AD managed domain that already exists in the directory.
		/// </summary>
		/// <param name="principalArg">User principal name or NT account for logon.</param>
		/// <param name="passwordArg">Password used for logon.</param>
		public void Register(string principalArg, string passwordArg)
		{
			// Null arguments become empty strings, so a credential object is always built and the
			// validity of the values is left to RegisterDomain.
			if (principalArg == null)
			{
				principalArg = string.Empty;
			}
			if (passwordArg == null)
			{
				passwordArg = string.Empty;
			}

			var credential = new OnPremiseDomainCredential(principalArg, passwordArg);
			var conInfo = new OnPremiseDomainConnectionInfo(AdmManagedDomainHelper.GetDomainName(this), credential);
			AdmManagedDomainHelper.RegisterDomain(this, conInfo);
		}

		/// <summary>
		/// Unregisters a managed domain that already exists in the directory.
		/// The properties describing the credential for connecting to the managed domain are cleared and the object is saved.
		/// </summary>
		public void Unregister()
		{
			// Clearing both properties in one save satisfies the both-or-none rule of the
			// credential handler. That handler then unregisters the domain.
			Put("userPrincipalName", null);
			Put("unicodePwd", null);
			SetInfoEx(new[] { "userPrincipalName", "unicodePwd" });
		}

		/// <summary>
		/// Validates service credentials for an on-premise AD domain.
		/// </summary>
		/// <param name="usernameArg">User name (cannot be null).</param>
		/// <param name="passwordArg">Password (cannot be null).</param>
		/// <exception cref="ArgumentNullException">One of parameters is null.</exception>
		public void ValidateServiceAccount(string usernameArg, string passwordArg)
		{
			ExceptionHelper.ThrowIfNull(usernameArg, nameof(usernameArg));
			ExceptionHelper.ThrowIfNull(passwordArg, nameof(passwordArg));

			var result = VerifyOnPremiseCredentialCore(usernameArg, passwordArg);
			if (!result.Succeeded)
			{
				throw result.ToException(forLegacy: true);
			}
		}

		/// <summary>
		/// Gets Azure AD tenant identifier from App where it was configured.
		/// </summary>
		public Guid TenantId => AdmManagedDomainHelper.GetTenantId(this);

		/// <summary>
		/// Gets Azure AD tenant name from App where it was configured.
		/// </summary>
		public string TenantName => AdmManagedDomainHelper.GetTenantName(this);

		/// <summary>
		/// Gets a national cloud deployment value.
		/// </summary>
		public AzureNationalCloud NationalCloud => AdmManagedDomainHelper.GetNationalCloud(this);

		/// <summary>
		/// Gets or sets service DNS host name for Adaxes service that claimed ownership of the Azure domain sync.
		/// </summary>
		public string SyncOwnerServiceDnsHostName
		{
			get => AdmManagedDomainHelper.GetSyncOwnerServiceDnsHostName(this);
			set
			{
				ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));
				AdmManagedDomainHelper.SetSyncOwnerServiceDnsHostName(this, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the Azure domain sync has all its data migrated to the current sync owner database.
		/// </summary>
		public bool SyncOwnerServicePermanent
		{
			get => AdmManagedDomainHelper.GetSyncOwnerServicePermanent(this);
			set => AdmManagedDomainHelper.SetSyncOwnerServicePermanent(this, value);
		}

		/// <summary>
		/// Gets or sets an interval in seconds between data synchronization sessions with a managed domain.
		/// </summary>
		public int SyncDataIntervalSec
		{
			get => AdmManagedDomainHelper.GetSyncDataIntervalSec(this);
			set => AdmManagedDomainHelper.SetSyncDataIntervalSec(this, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether Adaxes modifies the synchronized data for objects belonging to this managed domain that exist in the organization, or for objects beyond the wrapping containers for user and group synchronization.
		/// </summary>
		public IAdmDomainSyncedObjectManagementOptions SyncedObjectManagementOptions
		{
			get => AdmManagedDomainHelper.GetSyncedObjectManagement(this);
			set => AdmManagedDomainHelper.SetSyncedObjectManagement(this, value);
		}

		/// <summary>
		/// Gets last date and time when synchronization with managed domain was done.
		/// </summary>
		public IADsLargeInteger LastSyncTime => AdmManagedDomainHelper.GetLastSyncTime(this);

		/// <summary>
		/// Gets last date and time when data was modified in the managed domain.
		/// </summary>
		public IADsLargeInteger LastSyncUpdateTime => AdmManagedDomainHelper.GetLastSyncUpdateTime(this);

		/// <summary>
		/// Gets value of default location per provided name.
		/// </summary>
		/// <param name="nameArg">Name of location.</param>
		/// <returns>Default location path.</returns>
		public string GetDefaultLocation(string nameArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(nameArg, nameof(nameArg));

			return AdmManagedDomainHelper.GetDefaultLocation(this, nameArg);
		}

		/// <summary>
		/// Sets location per provided name and path.
		/// </summary>
		/// <param name="nameArg">Name of location.</param>
		/// <param name="valueArg">Path of location.</param>
		public void SetDefaultLocation(string nameArg, string valueArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(nameArg, nameof(nameArg));
			ExceptionHelper.ThrowIfNullOrEmpty(valueArg, nameof(valueArg));

			AdmManagedDomainHelper.SetDefaultLocation(this, nameArg, valueArg);
		}

		/// <summary>
		/// Validates service credentials for Azure AD.
		/// </summary>
		/// <param name="tenantIdArg">Tenant ID where the service app is registered.</param>
		/// <param name="applicationIdArg">Application ID of the service app.</param>
		/// <param name="secretArg">Service app secret.</param>
		/// <param name="nationCloudArg">Azure AD national cloud deployment value.</param>
		/// <exception cref="ArgumentNullException">One of parameters is null.</exception>
		public void ValidateServiceAccount(string tenantIdArg, string applicationIdArg, string secretArg, AzureNationalCloud nationCloudArg)
		{
			var result = VerifyEntraCredentialCore(tenantIdArg, applicationIdArg, secretArg, nationCloudArg);
			if (!result.Succeeded)
			{
				throw result.ToException(forLegacy: true);
			}
		}

		/// <summary>
		/// Registers a new Azure AD managed domain.
		/// </summary>
		/// <param name="tenantIdArg">Tenant ID where the service app is registered.</param>
		/// <param name="applicationIdArg">Application ID of the service app.</param>
		/// <param name="secretArg">Service app secret.</param>
		/// <param name="nationCloudArg">Azure AD national cloud deployment value.</param>
		public void Register(string tenantIdArg, string applicationIdArg, string secretArg, AzureNationalCloud nationCloudArg)
		{
			var credential = AdmManagedDomainHelper.ValidateAndCreateAzureDomainCredential(tenantIdArg, applicationIdArg, secretArg);
			var conInfo = new AzureADDomainConnectionInfo(nationCloudArg, credential);
			AdmManagedDomainHelper.RegisterDomain(this, conInfo);
		}
		#endregion

		#region IManagedDomain members

		IVerifyCredentialResult IManagedDomain.VerifyOnPremiseCredential(string username, string password)
		{
			ExceptionHelper.ThrowIfNull(username, nameof(username));
			ExceptionHelper.ThrowIfNull(username, nameof(username));

			return VerifyOnPremiseCredentialCore(username, password);
		}

		IVerifyCredentialResult IManagedDomain.VerifyEntraCredential(string tenantId, string appId, string secret, AzureNationalCloud cloud) => VerifyEntraCredentialCore(tenantId, appId, secret, cloud);
		#endregion

		#region IAdmManagedDomainExchangeOps members
		/// <summary>
		/// Besides handling the default parameters of the IAdmObject.FindAvailableObjects method, this method supports the developper-specific, custom parameters.
		/// <para>Custom parameters:</para>
		/// <remarks>
		///	<para>Name: "MsExchProductId".</para> 
		///	<para>Type: string.</para>
		///	<para>Description: Specifies the value to filter the target Exchange servers by the value of ms-exch-Product-Id attribute</para>
		///	<para>Name: "MsExchVersion".</para> 
		///	<para>Type: int.</para>
		///	<para>Description: Specifies the value to filter the target Exchange servers by the value of ms-exch-Version attribute</para>
		///	<para>Name: "UMEnabled".</para> 
		///	<para>Type: bool.</para>
		///	<para>Description: Specifies whether a server supports Unified Messaging (UM)</para>
		/// <para/>
		///	<para>Only a server that matches all the specified parameters will be returned.</para></remarks>
		///
		/// </summary>
		/// <returns>Enumerator for the IAdmObject interface that performs the search.</returns>
		public IAdmObjects FindAvailableExchangeServers()
		{
			return AdmExchangeHelper.GetAvailableExchangeServersInDomain(this);
		}

		/// <summary>
		/// Returns a collection of available administration groups in the domain.
		/// </summary>
		/// <returns>Enumerator for the IAdmObject interface that performs the search.</returns>
		public IAdmObjects FindAvailableAdministrativeGroups()
		{
			return AdmExchangeHelper.GetAvailableAdminGroupsInDomain(this);
		}

		/// <summary>
		/// Validates whether the specified X400 address ia valid.
		/// </summary>
		/// <param name="x400Address"></param>
		public void ValidateX400Address(string x400Address)
		{
			AdmExchangeHelper.ValidateX400Address(x400Address);
		}

		#endregion

		#region IAdmManagedDomainLyncOps members

		/// <summary>
		/// Returns list of registered Skype for Business pools
		/// </summary>
		/// <returns>Returns list of registered Skype for Business pools.</returns>
		public IAdmLyncPoolInfo[] FindAvailableLyncPools()
		{
			return AdmLyncHelper.FindAvailableLyncPools(this);
		}

		/// <inheritdoc/>
		public string[] GetAvailableLyncPolicies(string poolFqdnArg, ADM_LYNCPOLICY_ENUM typeArg)
		{
			var logEntries = new List<AdmExecutionLogEntry>();
			try
			{
				var managedAD = Adaxes.Directory.Configuration.ManagedDomainServices.GetManagedDomain(AdmManagedDomainHelper.GetDomainName(this)) as OnPremiseManagedDomain;
				// Only on-premises domains have these policies. An Azure domain, or a name with no
				// registered domain, is rejected.
				if (managedAD == null)
				{
					throw new UnwillingToPerformException(DirectoryStrings.OperationNotSupportedAzureAD);
				}

				return AdmLyncPowerShellHelper.GetAvailableLyncPolicies(managedAD.NetworkCredential, poolFqdnArg, typeArg, logEntries);
			}
			finally 
			{
				// Log entries are forwarded in a finally block, so entries gathered before a
				// failure are still reported.
				foreach (var entry in logEntries)
				{
					this.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
				}
			}
		}

		#endregion

		#region Overridden support methods

		protected override void DeleteEntry(bool deleteSubtree)
		{
			// Unregistering domain before deleting
			var domainName = AdmManagedDomainHelper.GetDomainName(this);
			try
			{
				ManagedDomainServices.Unregister(domainName);
			}
			catch (InvalidDomainException)
			{
				// Domains that didn't configured connection to the DC will have status as adm-ManagedDomain.adm-ManagedDomainStatus: UNREGISTERED.
				// Thus all attemnts to unregister such domain ends with InvalidDomainException.
				// We don't want to prevent deleting this type of management domain.
			}

			base.DeleteEntry(deleteSubtree);
		}

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmManagedDomainPipelined(this);
		}

		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);
			handlers.Add(customPropertyHandlers);
		}

		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException(nameof(writePropertiesContext));
			}

			var domainType = DirectoryType.OnPremise;
			if (writePropertiesContext.PropertiesToWrite.TryGetValue("adm-DirectoryType", out var modification))
			{
				// The value is cast straight to DirectoryType, so the modification must carry at
				// least one value of that type. Without the attribute in the write bag the domain
				// is treated as on-premises.
				domainType = (DirectoryType)modification.Values[0];
			}
			if (domainType == DirectoryType.OnPremise)
			{
				// Only on-premises domains whose leaf RDN is "dc" get renamed. A flat or
				// differently cased name is swapped for the name taken from the domain's default
				// naming context, so the object's path and its "dc" value always carry the
				// canonical name.
				var objectDN = ObjectInfo.DN;
				var domainRdn = objectDN.Leaf;
				if (StringComparer.OrdinalIgnoreCase.Equals("dc", domainRdn.Type))
				{
					var originalName = domainRdn.Value;
					var normalizedName = NormalizeDomainName(originalName);
					// When the normalized name differs only by case, the path stays as it is,
					// because the names are compared case-insensitively.
					if (!StringComparer.OrdinalIgnoreCase.Equals(originalName, normalizedName))
					{
						var normolizedDN = objectDN.Parent;
						normolizedDN.AddLeaf(new Rdn("dc", normalizedName));

						// Only the DN part of the path is rebuilt. The server part is kept, so the
						// object is still created through the same server.
						ObjectInfo.Path = new AdsPath(ObjectInfo.Path.Server, normolizedDN.ToString());

						// Change the attribute to refresh the name of the domain
						if (writePropertiesContext.PropertiesToWrite.ContainsKey("dc"))
						{
							var modificationExistedBefore = writePropertiesContext.PropertiesToWrite["dc"];

							// The values are copied into a new array so the original modification
							// is never changed in place. Only string values equal to the old RDN,
							// compared case-insensitively, are replaced. Other values and the
							// control code are kept.
							var valuesCopy = new object[modificationExistedBefore.Values.Count];
							modificationExistedBefore.Values.CopyTo(valuesCopy, 0);
							for (int i = 0; i < valuesCopy.Length; i++)
							{
								var value = valuesCopy[i] as string;
								if (value != null)
								{
									if (StringComparer.OrdinalIgnoreCase.Equals(value, domainRdn.Value))
									{
										valuesCopy[i] = normalizedName;
									}
								}
							}
							modificationExistedBefore = new PropertyModification(
								"dc",
								ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
								modificationExistedBefore.ControlCode,
								valuesCopy
								);

							writePropertiesContext.PropertiesToWrite["dc"] = modificationExistedBefore;
						}
					}
				}
			}

			// Type-restricted properties are rejected before anything is registered, so a rejected
			// write never leaves a registered domain without a directory object.
			EnsurePropertiesCanBeModified(writePropertiesContext);

			// Register domain before creating AD object
			ManagedDomainServices.Register(this, null);

			base.CreateObject(writePropertiesContext);

			// This runs after the base create, because the object must exist before an object id
			// can be assigned to it.
			ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);

			// The sync root is created only for Azure domains and only after the object exists,
			// since it is created under this object.
			if (domainType == DirectoryType.AzureAD)
			{
				EnsureSyncRootCreated();
			}
		}

		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException(nameof(writePropertiesContext));
			}

			// The check runs before the base write, so a disallowed property aborts the whole
			// modification and nothing is saved.
			EnsurePropertiesCanBeModified(writePropertiesContext);

			base.ModifyObject(writePropertiesContext);

			// Failures while notifying services are swallowed on purpose. The modification has
			// already been saved at this point and must not be reported as failed.
			try
			{
				ManagedDomainServices.NotifySettingsChanged(this);
			}
			catch (Exception)
			{
				// This means that there is nothing changed for us that should affect existing services, don't throw anything
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// This deletes the whole object, not just its credential. It is reached when a credential
		/// write results in no credential, for example after Unregister clears both properties. An
		/// unbound object throws instead.
		/// </summary>
		private void UnregisterInner()
		{
			if (!ObjectInfo.Bound)
			{
				throw new UnboundObjectExceptionBuilder(ObjectInfo.Path).CreateException();
			}

			DeleteObject(new ADM_DELETEOBJECTFLAGS_ENUM());
		}

		private static ManagedDomain GetManagedDomain(IAdmObject admManagedDomain)
		{
			return ManagedDomainServices.GetManagedDomain(AdmManagedDomainHelper.GetDomainName(admManagedDomain));
		}

		/// <summary>
		/// A name with no dot is treated as a flat name and resolved first; a resolve failure is
		/// reported as unwilling-to-perform. The result is then taken from the RootDSE default
		/// naming context, for example DC=corp,DC=example,DC=com gives corp.example.com. If the
		/// RootDSE has no default naming context, the resolved name is returned unchanged.
		/// </summary>
		private static string NormalizeDomainName(string originalName)
		{
			if (originalName.IndexOf('.') == -1)
			{
				// Resolving flat name
				try
				{
					originalName = SafeNativeMethods.NormalizeDomainName(originalName);
				}
				catch (COMException ex)
				{
					string message = ExceptionHelper.FormatMessage(AdsiStrings.ErrorResolveFlatDomainNameTemplate, originalName);
					throw new DirectoryComException(message, ComHresult.FromWin32(ErrorDsUnwillingToPerform), ex);
				}
			}

			NtdsRootDse rootDse;
			try
			{
				rootDse = NtdsRootDse.GetRootDse((LdapDirectoryIdentifier)DirectoryIdentifierPortResolver.Resolve(originalName));
			}
			catch (DirectoryException exception)
			{
				throw new DirectoryErrorExceptionBuilder(exception, originalName).CreateException();
			}

			var normalizedName = string.IsNullOrEmpty(rootDse.DefaultNamingContext)
				? originalName
				: Transform.ExtractDomainNameFromDN(new DN(rootDse.DefaultNamingContext));
			return normalizedName;
		}

		private AzureADDomainSyncRoot EnsureSyncRootCreated()
			=> AdmManagedDomainHelper.EnsureSyncRootCreated(this);

		/// <summary>
		/// Property names are compared case-insensitively. Properties in neither set are always
		/// allowed. The domain type is read from the object, not from the pending write.
		/// </summary>
		private void EnsurePropertiesCanBeModified(WritePropertiesContext context)
		{
			DirectoryType domainType = AdmManagedDomainHelper.GetDomainType(this);
			foreach (var modification in context.PropertiesToWrite)
			{
				var cannotModify = false;
				if (onPremiseOnlyProperties.Contains(modification.Key))
				{
					cannotModify = domainType != DirectoryType.OnPremise;
				}
				else if (azureADOnlyProperties.Contains(modification.Key))
				{
					cannotModify = domainType != DirectoryType.AzureAD;
				}

				if (cannotModify)
				{
					// The error names the property by its display name rather than its schema
					// name.
					var displayName = PropertyNameHelper.GetDisplayName(modification.Key, "adm-ManagedDomain", ServiceContext.Instance);
					throw new UnwillingToPerformException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorPropertyCannotBeSetTemplate, displayName));
				}
			}
		}

		private IVerifyCredentialResult VerifyOnPremiseCredentialCore(string username, string password)
		{
			var credential = new OnPremiseDomainCredential(username, password);
			return VerifyCredentialCore(new OnPremiseDomainConnectionInfo(AdmManagedDomainHelper.GetDomainName(this), credential));
		}

		private IVerifyCredentialResult VerifyEntraCredentialCore(string tenantId, string applicationId, string secret, AzureNationalCloud nationCloud)
		{
			var credential = AdmManagedDomainHelper.ValidateAndCreateAzureDomainCredential(tenantId, applicationId, secret);
			return VerifyCredentialCore(new AzureADDomainConnectionInfo(nationCloud, credential));
		}

		private static IVerifyCredentialResult VerifyCredentialCore(DomainConnectionInfoBase connectionInfo)
		{
			// The connector is picked from the credential type alone: an Azure app credential goes
			// to the Azure connector and anything else to the on-premises one.
			var connector = DirectoryConnectorProvider.Instance.GetConnector(connectionInfo.DomainCredential.Type == DomainCredentialType.AzureApplicationCredential ? DirectoryType.AzureAD : DirectoryType.OnPremise);
			return connector.DomainManager.ValidateServiceAccount(connectionInfo);
		}
		#endregion

		#region Internal classes

		#region Nested AdmManagedDomainStatusPropertyHandler class

		/// <summary>
		/// An unbound object yields no value, because there is no registered domain whose status
		/// could be read.
		/// </summary>
		private class AdmManagedDomainStatusPropertyHandler : SingleCustomPropertyHandler
		{
			public AdmManagedDomainStatusPropertyHandler()
				: base("adm-ManagedDomainStatus", isReadOnly: true, ADSTYPEENUM.ADSTYPE_INTEGER)
			{
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				// The live status of the registered domain is converted to the ADSI status enum
				// and returned as an integer.
				var localized = GetManagedDomain(context.TargetObject).Status.ToAdmStatusEnum();
				return new object[] { (int)localized };
			}
		}
		#endregion

		#region CredentialPropertiesHandler class

		/// <summary>
		/// The credential properties never reach the directory as plain attributes. Reads are
		/// served from the registered domain, and writes become a register or unregister call.
		/// </summary>
		private class CredentialPropertiesHandler : CustomPropertyHandler
		{
			private static readonly string[] properties = new[] { "userPrincipalName", "unicodePwd", "adm-DomainNationalCloud" };

			public override IEnumerable<string> GetPropertyNames()
			{
				return properties;
			}

			public override void PrepareRead(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// The name is taken out of the requested set so the base read does not fetch it. A
				// state flag tells ReadProperties to supply the logon name instead.
				if (context.ExplicitlyRequestedProperties.ContainsKey("userPrincipalName"))
				{
					context.ExplicitlyRequestedProperties.Remove("userPrincipalName");
					context.SaveCustomPropertyHandlerState(this, true); // We need to read logon name
				}
				// The password is never returned. Removing it from the request means it is simply
				// absent from the results.
				if (context.ExplicitlyRequestedProperties.ContainsKey("unicodePwd"))
				{
					// We cannot read password
					context.ExplicitlyRequestedProperties.Remove("unicodePwd");
				}
			}

			public override void ReadProperties(ReadPropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				var readLogonName = context.LoadCustomPropertyHandlerState(this) as bool?;
				if (readLogonName != null && (bool)readLogonName)
				{
					string logonName;
					try
					{
						var managedDomain = GetManagedDomain(context.TargetObject);

						// Unless the status is registered, ignore this handler
						if (!managedDomain.Status.IsOperating)
						{
							return;
						}

						var credential = managedDomain.GetCredential(false);
						// A missing credential or an empty logon name is reported as an empty
						// string. LogonName follows the same rule.
						if (credential == null || string.IsNullOrEmpty(credential.LogonName))
						{
							logonName = string.Empty;
						}
						else
						{
							logonName = credential.LogonName;
						}
					}
					catch (InvalidDomainException)
					{
						// Domain is unregistered or status cannot be determined currently
						return;
					}

					var property = new AdsPropertyEntry(
						"userPrincipalName",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
						default(ADS_PROPERTY_OPERATION_ENUM),
						new object[] { logonName }
						);
					// The entry is stored without cloning, so the array built here becomes the
					// cached value.
					context.TargetObject.PropertyList.SetEntryWithoutCloning(property);
				}
			}

			public override void PrepareWrite(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				// The national cloud can only be given while the object is being created. It
				// cannot be changed on an existing domain.
				if (context.PropertiesToWrite.ContainsKey("adm-DomainNationalCloud") && context.TargetObject.ObjectInfo.Bound)
				{
					// We cannot set national cloud to existing objects
					throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
				}

				var principal = GetPrincipal(context, out var principalModificationExist);
				var secret = GetSecret(context, out var secretModificationExist);

				if (principalModificationExist || secretModificationExist)
				{
					// Whatever the object is being modified or created, if one of the credentials properties is set then both must be set as well.
					if (!principalModificationExist
						|| !secretModificationExist)
					{
						throw new DirectoryComException(
							ExceptionHelper.FormatMessage(AdsiStrings.ErrorBothPropertiesSpecifiedOrNoneTemplate, "userPrincipalName", "unicodePwd"),
							ComHresult.FromWin32(ErrorDsUnwillingToPerform)
							);
					}
					// PreCondition: credential properties exist*

					// Consider the Type value (created or modified during this operation) to instantiate correct credential type
					var domainType = GetDomainType(context);
					// A domain type other than OnPremise or Azure also gives a null credential and
					// takes the unregister path.
					DomainCredentialBase credential = principal != null
						? (domainType switch
							{
								DirectoryType.OnPremise => new OnPremiseDomainCredential(principal, secret),
								DirectoryType.AzureAD => new AzureAppDomainCredential(GetDomainTenantId(context), principal, secret),
								_ => null
							  })
						: null;

					var state = new WritePropertiesState(credential);
					// Tenant and cloud properties are taken out of the write bag for non-Azure
					// domains, so they are never stored on an on-premises domain.
					if (domainType != DirectoryType.AzureAD)
					{
						// Ensure both properties don't exist
						context.PropertiesToWrite.Remove("adm-DomainTenantId");
						context.PropertiesToWrite.Remove("adm-DomainNationalCloud");
					}

					// Save state to write property on WriteProperties stage
					context.SaveCustomPropertyHandlerState(this, state);
				}
			}

			public override void WriteProperties(WritePropertiesContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				var state = (WritePropertiesState)context.LoadCustomPropertyHandlerState(this);
				if (state != null)
				{
					// Order is important: create domain sync root before registering the domain in ManagedDomainServices.Register

					var domainObj = (AdmManagedDomain)context.TargetObject;

					// A newly created Azure domain needs its sync root before Register runs.
					// Existing domains already have one.
					if (state.Credential is AzureAppDomainCredential && context.IsObjectBeingCreated)
					{
						domainObj.EnsureSyncRootCreated();
					}

					if (state.Credential != null)
					{
						ManagedDomainServices.Register(domainObj, state.Credential);
					}
					else
					{
						domainObj.UnregisterInner();
					}
				}
			}

			private static string GetPrincipal(WritePropertiesContext context, out bool principalModificationExist)
			{
				string principal = null;
				principalModificationExist = false;

				if (context.PropertiesToWrite.TryGetValue("userPrincipalName", out var modification))
				{
					principalModificationExist = true;
					// Only UPDATE and CLEAR are accepted. APPEND and DELETE on the principal are
					// rejected as unwilling-to-perform. With CLEAR the principal stays null. In
					// every case the property is removed from the bag so the base never writes it.
					if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						principal = (string)modification.Values[0];
					}
					else if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
					{
						throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
					}
					context.PropertiesToWrite.Remove("userPrincipalName");
				}

				return principal;
			}

			private static string GetSecret(WritePropertiesContext context, out bool secretModificationExist)
			{
				string secret = null;
				secretModificationExist = false;

				// Specifying a string value is supported as well
				if (context.PropertiesToWrite.TryGetValue("unicodePwd", out var modification))
				{
					secretModificationExist = true;
					// The value may be a byte array in unicodePwd format, which is decoded, or a
					// plain string. Any other type is rejected. As with the principal, only UPDATE
					// and CLEAR are allowed.
					if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						object obj = modification.Values[0];
						try
						{
							secret = AdsiConvert.ConvertPasswordFromUnicodePwd((byte[])obj);
						}
						catch (InvalidCastException)
						{
							try
							{
								secret = (string)obj;
							}
							catch (InvalidCastException)
							{
								// Unknown data type to hold this property.
								throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
							}
						}
					}
					else if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
					{
						throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
					}
					context.PropertiesToWrite.Remove("unicodePwd");
				}
				return secret;
			}

			private static DirectoryType GetDomainType(WritePropertiesContext context)
			{
				var target = context.TargetObject;

				// A type in the current write wins over the stored one and must be an UPDATE. For
				// a new object without a type the write fails. For a bound object the stored value
				// is used, and OnPremise is the default when none is stored.
				if (context.PropertiesToWrite.TryGetValue("adm-DirectoryType", out var modification))
				{
					if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
					}

					return (DirectoryType)modification.Values[0];
				}
				if (!target.ObjectInfo.Bound)
				{
					throw new DirectoryComException(
						string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, "DomainType"),
						ComHresult.FromWin32(ErrorDsUnwillingToPerform));
				}

				return AdsiHelper.GetAttributeValue(target, "adm-DirectoryType", DirectoryType.OnPremise, false);
			}

			private static string GetDomainTenantId(WritePropertiesContext context)
			{
				var target = context.TargetObject;

				// The tenant can only be set at creation. A new object without a tenant cannot get
				// an Azure credential, and a bound one reuses its stored tenant.
				if (context.PropertiesToWrite.TryGetValue("adm-DomainTenantId", out var modification))
				{
					if (target.ObjectInfo.Bound)
					{
						// We cannot set tenant to existing domain
						throw new DirectoryComException(Microsoft365Strings.ErrorAppNotBelongTenant, ComHresult.FromWin32(ErrorDsUnwillingToPerform));
					}

					if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
					{
						throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform)).CreateException();
					}

					return (string)modification.Values[0];
				}

				if (!target.ObjectInfo.Bound)
				{
					throw new DirectoryComException(
						string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyNotSetTemplate, "TenantId"),
						ComHresult.FromWin32(ErrorDsUnwillingToPerform));
				}

				return (string)target.Get("adm-DomainTenantId");
			}

			/// <summary>
			/// This carries the credential from PrepareWrite to WriteProperties. A null credential
			/// means the domain is to be unregistered.
			/// </summary>
			private class WritePropertiesState
			{
				public WritePropertiesState(DomainCredentialBase credential)
				{
					Credential = credential;
				}

				public DomainCredentialBase Credential { get; }
			}
		}
		#endregion

		#region Nested AdmDefaultLocationsPropertyHandler class

		/// <summary>
		/// Handles reading/writing of "adm-DefaultLocations" AD property.
		/// </summary>
		private class AdmDefaultLocationsPropertyHandler : SingleCustomPropertyHandler
		{
			public AdmDefaultLocationsPropertyHandler()
				: base("adm-DefaultLocations", isReadOnly: false, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
			{
			}

			/// <inheritdoc/>
			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				// Only exist for Azure AD domains
				var store = AzureADObjectBackendStore.GetStore((IAdmManagedDomain)context.TargetObject);
				if (store == null)
				{
					return null;
				}

				// Query the store object
				IList<DefaultLocationValue> locations = store.LoadDefaultLocations();
				// An empty list is returned as no value instead of an empty array.
				if (locations == null || locations.Count == 0)
				{
					return null;
				}

				// Return in AD schema format
				var result = new object[locations.Count];
				for (int i = 0; i < locations.Count; i++)
				{
					result[i] = locations[i].ToString();
				}

				return result;
			}

			/// <inheritdoc/>
			protected override void OnPropertyWriting(PropertyModification propertyModification, WritePropertiesContext context)
			{
				// Only exist for Azure AD domains
				var store = AzureADObjectBackendStore.GetStore((IAdmManagedDomain)context.TargetObject);
				// Writing fails on a domain that has no Azure store, whereas reading simply
				// returns no value.
				if (store == null)
				{
					throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
				}

				// Extract new values from the AD property modification
				var values = ExtractDefaultLocations(propertyModification);

				// Prepare the final list according to the AD operation
				var final = new HashSet<DefaultLocationValue>(DefaultLocationValue.NameOnlyComparer);

				// UPDATE replaces the whole list. When the same name appears twice in the values,
				// the first one is kept.
				if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				{
					// Replace all values with the new ones
					final.UnionWith(values);
				}
				else if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND
					|| propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
				{
					// Query the current values
					IList<DefaultLocationValue> current = store.LoadDefaultLocations();
					if (current != null)
					{
						final.UnionWith(current);
					}

					// Update the list according to the AD operation
					foreach (var value in values)
					{
						final.Remove(value);
						if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
						{
							final.Add(value);
						}
					}
				}

				// Save the final list in SoD object
				store.SaveDefaultLocations(final);
			}

			private static List<DefaultLocationValue> ExtractDefaultLocations(PropertyModification propertyModification)
			{
				var result = new List<DefaultLocationValue>(propertyModification.Values.Count);

				foreach (var obj in propertyModification.Values)
				{
					// Non-string values are skipped silently. Parsing a malformed string can still
					// throw.
					if (obj is string str)
					{
						var value = DefaultLocationValue.Parse(str);
						result.Add(value);
					}
				}

				return result;
			}
		}
		#endregion

		#region Nested SyncDataOwnerPropertiesHandler class

		private class SyncDataOwnerPropertiesHandler : CustomPropertyHandler
		{
			private static readonly string[] propertyNames = new[]
				{
					"adm-SyncDataOwner",
					"adm-SyncDataOwnerPermanent"
				};
			public override IEnumerable<string> GetPropertyNames() => (IEnumerable<string>)propertyNames;

			public override void PrepareRead(ReadPropertiesContext context)
			{
				ReadPropertiesState state = null;
				if (context.ExplicitlyRequestedProperties.ContainsKey("adm-SyncDataOwner"))
				{
					context.ExplicitlyRequestedProperties.Remove("adm-SyncDataOwner");
					state = new ReadPropertiesState()
					{
						OwnerRequested = true
					};
				}

				if (context.ExplicitlyRequestedProperties.ContainsKey("adm-SyncDataOwnerPermanent"))
				{
					context.ExplicitlyRequestedProperties.Remove("adm-SyncDataOwnerPermanent");
					if (state == null)
					{
						state = new ReadPropertiesState();
					}
					state.OwnerPermanentRequested = true;
				}

				if (state != null)
				{
					context.SaveCustomPropertyHandlerState(this, state);
				}
			}

			public override void ReadProperties(ReadPropertiesContext context)
			{
				var state = (ReadPropertiesState)context.LoadCustomPropertyHandlerState(this);
				if (state == null)
				{
					return;
				}

				var syncRoot = AdmManagedDomainHelper.GetSyncRoot(context.TargetObject);
				// With no sync root, which is the case for on-premises domains, neither property
				// is set.
				if (syncRoot == null)
				{
					return;
				}

				// A sync root with no owner gives an empty value, not an empty string. The
				// permanent flag is always written. Both are written whichever of the two was
				// requested.
				var values = string.IsNullOrEmpty(syncRoot.OwnerServiceDnsHostName) ? Array.Empty<object>() : new object[] { syncRoot.OwnerServiceDnsHostName };
				var propertyData = new AdsPropertyEntry("adm-SyncDataOwner", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, default(ADS_PROPERTY_OPERATION_ENUM), values);
				context.TargetObject.PropertyList.SetEntryWithoutCloning(propertyData);

				propertyData = new AdsPropertyEntry("adm-SyncDataOwnerPermanent", ADSTYPEENUM.ADSTYPE_BOOLEAN, default(ADS_PROPERTY_OPERATION_ENUM), new object[] { syncRoot.IsOwnerPermanent });
				context.TargetObject.PropertyList.SetEntryWithoutCloning(propertyData);
			}

			public override void PrepareWrite(WritePropertiesContext context)
			{
				var isAzureADDomain = AdmManagedDomainHelper.GetDomainType(context.TargetObject) == DirectoryType.AzureAD;

				// Always remove properties from write bag
				if (context.PropertiesToWrite.TryGetValue("adm-SyncDataOwner", out var ownerModification))
				{
					context.PropertiesToWrite.Remove("adm-SyncDataOwner");
				}
				if (context.PropertiesToWrite.TryGetValue("adm-SyncDataOwnerPermanent", out var ownerPermanentModification))
				{
					context.PropertiesToWrite.Remove("adm-SyncDataOwnerPermanent");
				}

				// Save state if Azure AD domain to update modifications in WriteProperties method
				if ((context.IsObjectBeingCreated && isAzureADDomain)
					|| ownerModification != null
					|| ownerPermanentModification != null)
				{
					var state = new WritePropertiesState
					{
						SeizeSyncRoot = context.IsObjectBeingCreated,
						OwnerModification = ownerModification,
						OwnerPermanentModification = ownerPermanentModification
					};
					context.SaveCustomPropertyHandlerState(this, state);
				}
			}

			public override void WriteProperties(WritePropertiesContext context)
			{
				var state = (WritePropertiesState)context.LoadCustomPropertyHandlerState(this);
				if (state == null)
				{
					return;
				}

				var domainObj = (AdmManagedDomain)context.TargetObject;
				SaveChanges(state, domainObj);
			}

			private static void SaveChanges(WritePropertiesState state, AdmManagedDomain domainObj)
			{
				// The sync root is created if it is missing, so owner properties can be written on
				// domains that do not have one yet.
				var syncRoot = domainObj.EnsureSyncRootCreated();
				if (state.SeizeSyncRoot)
				{
					// Seizing on creation and then calling SetSuccessor makes the new domain's
					// sync root owned and ready.
					syncRoot.SeizeSyncRoot(false);
					// Changing state from Successor to Ready if necessary
					syncRoot.SetSuccessor();
				}

				var wasChanged = false;
				// Setting up "adm-SyncDataOwner"
				if (state.OwnerModification != null)
				{
					wasChanged = true;
					// CLEAR releases ownership, commits and returns at once. Any OwnerPermanent
					// change in the same write is not applied, and SetSuccessor is not called.
					if (state.OwnerModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
					{
						syncRoot.ReleaseSyncRoot();
						syncRoot.OriginalOwnerDnsHostName = null;

						syncRoot.CommitChanges();
						return;
					}

					var serviceRequester = state.OwnerModification.GetValue<string>();
					if (state.OwnerModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
					{
						// DELETE releases only when the named host is the current owner, compared
						// case-insensitively. Any other host leaves ownership as it is, but the
						// change flag stays set.
						if (StringComparer.OrdinalIgnoreCase.Equals(serviceRequester, syncRoot.OwnerServiceDnsHostName))
						{
							syncRoot.ReleaseSyncRoot();
							syncRoot.OriginalOwnerDnsHostName = null;

							syncRoot.CommitChanges();
							return;
						}
					}
					else
					{
						// APPEND and UPDATE both set the owner to the given host.
						syncRoot.OwnerServiceDnsHostName = serviceRequester;
						syncRoot.OriginalOwnerDnsHostName = null;
					}
				}

				// Setting up "adm-SyncDataOwnerPermanent"
				if (state.OwnerPermanentModification != null)
				{
					wasChanged = true;
					if (state.OwnerPermanentModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
					{
						syncRoot.IsOwnerPermanent = false;
					}
					else
					{
						var modifiedValue = state.OwnerPermanentModification.GetValue<bool>();
						if (state.OwnerPermanentModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
						{
							// DELETE resets the flag only when the given value equals the current
							// one. For example, deleting false while the flag is true changes
							// nothing.
							if (modifiedValue == syncRoot.IsOwnerPermanent)
							{
								syncRoot.IsOwnerPermanent = false;
							}
						}
						else
						{
							syncRoot.IsOwnerPermanent = modifiedValue;
						}
					}
					// Any owner-permanent change also clears the original owner host, the same way
					// an owner change does.
					syncRoot.OriginalOwnerDnsHostName = null;
				}

				// Changing state from Ready to Successor if necessary and commit changes
				if (wasChanged)
				{
					// Changes are committed before the sync root state is moved to successor.
					syncRoot.CommitChanges();
					syncRoot.SetSuccessor();
				}
			}

			private class ReadPropertiesState
			{
				public bool OwnerRequested { get; set; }

				public bool OwnerPermanentRequested { get; set; }
			}

			private class WritePropertiesState
			{
				public bool SeizeSyncRoot { get; set; }

				public PropertyModification OwnerModification { get; set; }

				public PropertyModification OwnerPermanentModification { get; set; }
			}
		}
		#endregion

		#endregion        
	}
	#endregion
}

/*
 * Keeps a local directory copy of an Azure AD tenant's users, groups and OUs as ADSI objects under
 * a per-domain domainDNS object, and reads and writes that copy for the sync engine. Everything
 * hangs off the domainDNS object beneath the managed domain object. That object, the
 * deleted-objects container and the well-known Users, Groups and Resources containers are bound on
 * first use and cached in fields, and EnsureWellKnownObjectCreated builds them; many operations
 * quietly do nothing or return empty while domainDNS is missing. Synced objects are found by
 * adm-AzureId through directory searches, and batch saves keep the Azure list, the found backend
 * objects and the reported failures aligned by index. Deletion moves objects into the
 * deleted-objects container and restore moves them back, while sync bookkeeping (timestamps, delta
 * URLs, default locations) lives as attributes on domainDNS.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using AzureUserType = Microsoft.Graph.Beta.Models.UserType;
using DirectoryObject = Microsoft.Graph.Beta.Models.DirectoryObject;
using Group = Microsoft.Graph.Beta.Models.Group;
using LogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator;
using User = Microsoft.Graph.Beta.Models.User;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	using Criteria = global::Daldalio.Adaxes.Directory.Criteria.Criteria;

	/// <summary>
	/// One instance serves one managed domain. Its DN strings are fixed in the constructor, while
	/// the bound domainDNS, deleted-objects and well-known container objects are filled on first
	/// use and dropped again by DeleteAllObjects.
	/// </summary>
	internal class AzureADObjectBackendStore
	{
		/// <summary>
		/// RDNs used only when the three well-known containers are created under domainDNS;
		/// afterwards they are found through otherWellKnownObjects entries and WellKnownGuid paths,
		/// not by these names.
		/// </summary>
		private const string usersContainerRdn = "OU=Users";
		private const string groupContainerRdn = "OU=Groups";
		private const string resourcesContainerRdn = "OU=Resources";
		/// <summary>
		/// Child RDN of domainDNS. Deleted synced objects are moved under it, and
		/// IsUnderDeletedObjectsContainer treats only its direct children as deleted.
		/// </summary>
		private const string deletedObjectsContainerRdn = "CN=Deleted Objects";

		/// <summary>
		/// Win32 error codes, each turned into an HRESULT by ComHresult.FromWin32 before being
		/// compared in exception filters: errorDsBusy drives the retries in CommitChangesWithRetry,
		/// errorDsUnavailableCritExtension the unsorted fallback search, and errorDsNoSuchObject is
		/// read as a missing object.
		/// </summary>
		private const int errorDsBusy = 8206;
		private const int errorDsUnavailableCritExtension = 8236;
		private const int errorDsNoSuchObject = 8240;

		/// <summary>
		/// Bound managed domain object: the parent of domainDNS and the source of the domain name
		/// that BuildDomainDnsRdn turns into its RDN.
		/// </summary>
		private readonly IAdmObject managedDomainObj;
		private readonly AzureADManagedDomain managedDomain;
		private readonly string domainDnsRdn;

		private readonly string managedDomainDN;
		private readonly string domainDnsDN;
		private readonly string deletedObjectContainerDN;

		/// <summary>
		/// Filled by GetDomainDnsObj. A failed bind leaves it null, so every later call tries the
		/// bind again until the object exists; EnsureWellKnownObjectCreated sets it and
		/// DeleteAllObjects clears it.
		/// </summary>
		private IAdmObject domainDnsObj;
		/// <summary>
		/// Cache from well-known container id to bound container. A null bind result is cached as
		/// well, and GetWellKnownContainer then answers that id with domainDNS.
		/// </summary>
		private readonly Dictionary<Guid, IAdmObject> wellKnownObjects = new Dictionary<Guid, IAdmObject>();
		private IAdmObject deletedObjectContainer;
		/// <summary>
		/// Both helpers are created on first access by the properties below and keep a reference
		/// back to this store.
		/// </summary>
		private AzureADDNConvert dnConvert;
		private OnPremiseAttributesSyncer onPremiseAttributesSyncer;

		public AzureADObjectBackendStore(AzureADManagedDomain managedDomain)
			: this(managedDomain, ManagedDomainServices.GetManagedDomainPath(managedDomain.Name))
		{
		}

		/// <summary>
		/// Binds the managed domain object and precomputes three DN strings. AddLeaf extends
		/// tmpManagedDomainDN in place, so the second leaf lands under the first and the
		/// deleted-objects DN is a child of the domainDNS DN. Example: for managed DN M and domain
		/// example.com, domainDnsDN is M extended by the dc=example RDN, and
		/// deletedObjectContainerDN is that extended by CN=Deleted Objects.
		/// </summary>
		internal AzureADObjectBackendStore(AzureADManagedDomain managedDomain, AdsPath managedDomainPath)
		{
			this.managedDomain = managedDomain;

			try
			{
				managedDomainObj = AdmObjectBinder.BindToObject(managedDomainPath);
			}
			catch (COMException e) when (e.HResult == ComHresult.FromWin32(errorDsNoSuchObject))
			{
				throw new InvalidDomainException(managedDomain.Name, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
			}

			DN tmpManagedDomainDN = managedDomainObj.ObjectInfo.DN;
			managedDomainDN = tmpManagedDomainDN.ToString();
			domainDnsRdn = BuildDomainDnsRdn(managedDomainObj);
			tmpManagedDomainDN.AddLeaf(domainDnsRdn);
			domainDnsDN = tmpManagedDomainDN.ToString();
			tmpManagedDomainDN.AddLeaf(deletedObjectsContainerRdn);
			deletedObjectContainerDN = tmpManagedDomainDN.ToString();
		}

		public AzureADManagedDomain ManagedDomain => managedDomain;

		public string ManagedDomainDN => managedDomainDN;

		public AzureADDNConvert DNConvert => dnConvert ?? (dnConvert = new AzureADDNConvert(this));

		public OnPremiseAttributesSyncer OnPremiseAttributesSyncer
		{
			get => onPremiseAttributesSyncer ?? (onPremiseAttributesSyncer = new OnPremiseAttributesSyncer(this));
		}

		internal string DomainDnsDN => domainDnsDN;

		internal string DeletedObjectsContainerDN => deletedObjectContainerDN;

		/// <summary>
		/// Returns null when the domain name isn't registered or the registered domain isn't an
		/// AzureADManagedDomain. Otherwise a new store is built on each call, so its cached
		/// bindings aren't shared between callers.
		/// </summary>
		public static AzureADObjectBackendStore GetStore(IAdmManagedDomain managedDomainObj)
		{
			if (!ManagedDomainServices.TryGetManagedDomain(AdmManagedDomainHelper.GetDomainName((IAdmObject)managedDomainObj), out var managedDomain))
			{
				return null;
			}

			AzureADManagedDomain azureADManagedDomain = managedDomain as AzureADManagedDomain;

			if (azureADManagedDomain == null)
			{
				return null;
			}

			return new AzureADObjectBackendStore(azureADManagedDomain);
		}

		/// <summary>
		/// Builds the backend tree when parts of it are missing, and can be called again. The
		/// domainDNS object is committed before its containers are created beneath it, and each
		/// container is recorded both in otherWellKnownObjects and in the wellKnownObjects cache.
		/// The three containers are made only together with a new domainDNS, so an existing
		/// domainDNS that lacks one of them is left as it is. The deleted-objects container is
		/// checked separately and created whenever it is absent.
		/// </summary>
		public void EnsureWellKnownObjectCreated()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				// domainDNS takes its adm-ObjectID and adm-ObjectSid from the managed domain's
				// GUID and SID, not from fresh values.
				domainDnsObj = (IAdmObject)((IADsContainer)managedDomainObj).Create("adm-AzureDomainDns", domainDnsRdn);
				domainDnsObj.Put("adm-ObjectID", managedDomain.Guid.ToByteArray());
				domainDnsObj.Put("adm-ObjectSid", managedDomain.SecurityIdentifier.GetBinaryForm());
				domainDnsObj.Put("adm-AzureWhenCreated", DateTime.UtcNow);
				domainDnsObj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
				domainDnsObj.SetInfo();
				this.domainDnsObj = domainDnsObj;

				// Registering each new container in the cache lets GetWellKnownContainer return it
				// without a WellKnownGuid bind.
				IAdmObject usersObj = CreateWellKnownContainer(domainDnsObj, AzureADDomainWkContainers.UsersId, usersContainerRdn);
				wellKnownObjects.Add(AzureADDomainWkContainers.UsersId, usersObj);

				IAdmObject groupsObj = CreateWellKnownContainer(domainDnsObj, AzureADDomainWkContainers.GroupsId, groupContainerRdn);
				wellKnownObjects.Add(AzureADDomainWkContainers.GroupsId, groupsObj);

				IAdmObject resourcesObj = CreateWellKnownContainer(domainDnsObj, AzureADDomainWkContainers.ResourcesId, resourcesContainerRdn);
				wellKnownObjects.Add(AzureADDomainWkContainers.ResourcesId, resourcesObj);
			}

			// Runs whether or not domainDNS was just created, so a deleted-objects container that
			// was removed on its own is recreated.
			IAdmObject deletedObjectContainer = GetDeletedObjectContainer();

			if (deletedObjectContainer == null)
			{
				deletedObjectContainer = (IAdmObject)((IADsContainer)domainDnsObj).Create("adm-AzureDeletedObjectContainer", deletedObjectsContainerRdn);
				// The container itself carries adm-AzureIsDeleted and gets a fresh random
				// adm-ObjectID.
				deletedObjectContainer.Put("adm-AzureIsDeleted", true);
				deletedObjectContainer.Put("adm-ObjectID", Guid.NewGuid().ToByteArray());
				domainDnsObj.Put("adm-AzureWhenCreated", DateTime.UtcNow);
				domainDnsObj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
				deletedObjectContainer.SetInfo();
				this.deletedObjectContainer = deletedObjectContainer;
			}
		}

		/// <summary>
		/// Fingerprint of the default-location settings. It binds domainDNS under the given managed
		/// domain and XORs Fnv64.GetHash of each otherWellKnownObjects entry's binary part and of
		/// its DN as UTF-8. Because XOR is used, the order of the values doesn't change the result.
		/// A missing domainDNS gives 0, and so does an attribute with no values.
		/// </summary>
		public static long GetSettingsHash(IAdmManagedDomain admManagedDomain)
		{
			IAdmObject obj = (IAdmObject)admManagedDomain;
			string domainDnsRdn = BuildDomainDnsRdn(obj);
			AdsPath domainDnsPath = obj.ObjectInfo.Path.CreateChildPath(domainDnsRdn);
			long hash = 0;
			IAdmObject domainDnsObj;

			try
			{
				domainDnsObj = AdmObjectBinder.BindToObject(domainDnsPath, null, false, new[] { "uSNChanged" });
			}
			catch (COMException e) when (e.HResult == ComHresult.FromWin32(errorDsNoSuchObject))
			{
				return hash;
			}

			IADsDNWithBinary[] otherWellKnownObjects = AdsiHelper.GetAttributeValues<IADsDNWithBinary>(domainDnsObj, "otherWellKnownObjects", false);

			if (otherWellKnownObjects != null)
			{
				foreach (var value in otherWellKnownObjects)
				{
					if (value.BinaryValue != null)
					{
						hash ^= Fnv64.GetHash((byte[])value.BinaryValue);
					}

					if (!string.IsNullOrEmpty(value.DNString))
					{
						hash ^= Fnv64.GetHash(Encoding.UTF8.GetBytes(value.DNString));
					}
				}
			}

			return hash;
		}

		/// <summary>
		/// The order of the checks matters. A missing sync time means Initializing even if an error
		/// text is stored, and a stored error wins over Ready. SaveLastSyncError writes a time
		/// together with the error, so a failed first sync reports the error rather than
		/// Initializing.
		/// </summary>
		public AzureADDomainCacheStatus GetCacheStatus()
		{
			if (GetLastSyncTimestamp() == null)
			{
				return AzureADDomainCacheStatus.Initializing;
			}

			string lastSyncError = GetLastSyncError();

			if (lastSyncError != null)
			{
				return AzureADDomainCacheStatus.CreateError(lastSyncError);
			}

			return AzureADDomainCacheStatus.Ready;
		}

		/// <summary>
		/// Null when domainDNS is missing or adm-AzureLastSyncTime has no value; otherwise the raw
		/// 64-bit large-integer value is returned.
		/// </summary>
		public long? GetLastSyncTimestamp()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			IADsLargeInteger lastSyncTime = AdsiHelper.GetAttributeValue<IADsLargeInteger>(
				domainDnsObj, "adm-AzureLastSyncTime", null, true);

			if (lastSyncTime == null)
			{
				return null;
			}

			return AdsLargeInteger.ToInt64(lastSyncTime);
		}

		/// <summary>
		/// Recording a sync time also clears adm-AzureLastSyncError, and SetInfoEx commits just
		/// these two attributes, so GetCacheStatus reports Ready afterwards. Without domainDNS the
		/// call does nothing.
		/// </summary>
		public void SaveLastSyncTimestamp(long value)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			domainDnsObj.Put("adm-AzureLastSyncTime", new AdsLargeInteger(value));
			domainDnsObj.Put("adm-AzureLastSyncError", null);
			domainDnsObj.SetInfoEx(new[] { "adm-AzureLastSyncTime", "adm-AzureLastSyncError" });
		}

		/// <summary>
		/// Same read as GetLastSyncTimestamp, but for adm-AzureLastSyncUpdateTime, which
		/// SaveLastSyncUpdateTimestamp writes and ResetLastSyncInfo clears.
		/// </summary>
		public long? GetLastSyncUpdateTimestamp()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			IADsLargeInteger lastSyncTime = AdsiHelper.GetAttributeValue<IADsLargeInteger>(
				domainDnsObj, "adm-AzureLastSyncUpdateTime", null, true);

			if (lastSyncTime == null)
			{
				return null;
			}

			return AdsLargeInteger.ToInt64(lastSyncTime);
		}

		public void SaveLastSyncUpdateTimestamp(long value)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			domainDnsObj.Put("adm-AzureLastSyncUpdateTime", new AdsLargeInteger(value));
			domainDnsObj.SetInfoEx(new[] { "adm-AzureLastSyncUpdateTime" });
		}

		/// <summary>
		/// 0 stands for unknown: it is returned both when domainDNS is missing and when the
		/// attribute has no value.
		/// </summary>
		public int GetLastSyncSchemaVersion()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return 0;
			}

			return AdsiHelper.GetAttributeValue(domainDnsObj, "adm-AzureSyncSchemaVersion", 0, false);
		}

		public void SaveLastSyncSchemaVersion(int value)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			domainDnsObj.Put("adm-AzureSyncSchemaVersion", value);
			domainDnsObj.SetInfoEx(new[] { "adm-AzureSyncSchemaVersion" });
		}

		/// <summary>
		/// Null when domainDNS is missing, no text is stored, Version.TryParse rejects the text, or
		/// any legacy-form entry remains in adm-AzureDeltaRequestUrls. A stored version is
		/// therefore reported only once SaveDeltaRequestUrl has replaced every legacy entry.
		/// </summary>
		public Version GetLastSyncOwnerVersion()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			string value = AdsiHelper.GetAttributeValue<string>(domainDnsObj, "adm-AzureLastSyncOwnerVersion", null, false);

			if (value == null)
			{
				return null;
			}

			if (!Version.TryParse(value, out Version version))
			{
				return null;
			}

			if (ContainsLegacyDeltaUrl(domainDnsObj))
			{
				// Ignore owner version if there is a legacy delta url.
				// That means, the sync was performed by old version of adaxes, because new versions discard this information
				return null;
			}

			return version;
		}

		public void SaveLastSyncOwnerVersion(Version value)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			// A null version puts null through value?.ToString(), which clears the attribute.
			domainDnsObj.Put("adm-AzureLastSyncOwnerVersion", value?.ToString());
			domainDnsObj.SetInfoEx(new[] { "adm-AzureLastSyncOwnerVersion" });
		}

		public string GetLastSyncError()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			return AdsiHelper.GetAttributeValue<string>(domainDnsObj, "adm-AzureLastSyncError", null, true);
		}

		/// <summary>
		/// Stores the error together with the current time as a file time and commits both
		/// attributes at once; GetCacheStatus then reports the error.
		/// </summary>
		public void SaveLastSyncError(string message)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			domainDnsObj.Put("adm-AzureLastSyncError", message);
			domainDnsObj.Put("adm-AzureLastSyncTime", new AdsLargeInteger(DateTime.Now.ToFileTime()));
			domainDnsObj.SetInfoEx(new[] { "adm-AzureLastSyncError", "adm-AzureLastSyncTime" });
		}

		/// <summary>
		/// Clears the three sync attributes, so GetLastSyncTimestamp returns null and
		/// GetCacheStatus goes back to Initializing. Schema version, owner version and delta URLs
		/// are left untouched.
		/// </summary>
		public void ResetLastSyncInfo()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			domainDnsObj.Put("adm-AzureLastSyncUpdateTime", null);
			domainDnsObj.Put("adm-AzureLastSyncTime", null);
			domainDnsObj.Put("adm-AzureLastSyncError", null);

			domainDnsObj.SetInfoEx(new[] { "adm-AzureLastSyncUpdateTime",
				"adm-AzureLastSyncTime",
				"adm-AzureLastSyncError" });
		}

		/// <summary>
		/// GetWellKnownContainer falls back to domainDNS when the well-known entry can't be bound,
		/// so the DN returned may be domainDNS's external DN. Null comes only when the container
		/// lookup itself gives null.
		/// </summary>
		public string GetDefaultLocationDN(Guid containerId)
		{
			IAdmObject container = GetWellKnownContainer(containerId);

			if (container == null)
			{
				return null;
			}

			return DNConvert.FromInternalDN(container.ObjectInfo.Path.DN);
		}

		/// <summary>
		/// Turns each otherWellKnownObjects value into a named location. Values with no binary GUID
		/// part, or whose DN has no external form, are skipped. Null, not an empty list, means
		/// there is no domainDNS or the attribute has no values.
		/// </summary>
		public IList<DefaultLocationValue> LoadDefaultLocations()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			IADsDNWithBinary[] wkObjectValues = AdsiHelper.GetAttributeValues<IADsDNWithBinary>(domainDnsObj, "otherWellKnownObjects", false);

			if (wkObjectValues == null)
			{
				return null;
			}

			List<DefaultLocationValue> result = new List<DefaultLocationValue>(wkObjectValues.Length);

			foreach (IADsDNWithBinary wkObjectValue in wkObjectValues)
			{
				Guid? containerId = GetContainerId(wkObjectValue);

				if (containerId != null)
				{
					string name = AzureADDomainWkContainers.ToName(containerId.Value);
					string dn = DNConvert.FromInternalDN(wkObjectValue.DNString);

					if (dn != null)
					{
						result.Add(new DefaultLocationValue(name, dn));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Merges requested locations into the existing otherWellKnownObjects values, matching them
		/// by container GUID. For each requested location: an unknown name is ignored, an empty DN
		/// removes the matching entry, a DN with no internal form throws before anything is
		/// written, and otherwise the entry is replaced or appended. Existing values whose GUID
		/// can't be read are carried over untouched. Example: existing [Users→A, Groups→B] with
		/// request Users→C and Groups→empty gives [Users→C].
		/// </summary>
		public void SaveDefaultLocations(ICollection<DefaultLocationValue> valuesToSet)
		{
			const string propertyName = "otherWellKnownObjects";

#pragma warning disable CS0618
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				// Unlike the read methods, a missing domainDNS is an error here.
				throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE);
			}

			IADsDNWithBinary[] oldValues = AdsiHelper.GetAttributeValues<IADsDNWithBinary>(domainDnsObj, propertyName, false);
			List<IADsDNWithBinary> newValues = new List<IADsDNWithBinary>();

			if (oldValues != null)
			{
				newValues.AddRange(oldValues);
			}

			foreach (var defaultLocation in valuesToSet)
			{
				Guid? valueGuid = AzureADDomainWkContainers.ToId(defaultLocation.Name);
				if (valueGuid == null)
				{
					continue;
				}

				AdsDNWithBinary dnWithBinary = null;

				if (!string.IsNullOrEmpty(defaultLocation.DN))
				{
					string internalDN = DNConvert.ToInternalDN(defaultLocation.DN);
					if (internalDN == null)
					{
						throw new NoSuchObjectExceptionBuilder(defaultLocation.DN).CreateException();
					}
					dnWithBinary = new AdsDNWithBinary(internalDN, valueGuid.Value);
				}

				// The search runs over newValues, so a name repeated in valuesToSet acts on the
				// entry its earlier occurrence left behind.
				int i = newValues.FindIndex(wkObjectValue =>
				{
					Guid? containerId = AzureADObjectBackendStore.GetContainerId(wkObjectValue);
					return containerId.HasValue && containerId.Equals(valueGuid.Value);
				});

				if (i < 0)
				{
					if (dnWithBinary != null)
					{
						newValues.Add(dnWithBinary);
					}
				}
				else if (dnWithBinary == null)
				{
					newValues.RemoveAt(i);
				}
				else
				{
					newValues[i] = dnWithBinary;
				}
			}

			domainDnsObj.Put(propertyName, newValues.ToArray());
			domainDnsObj.SetInfoEx(new[] { propertyName });
#pragma warning restore CS0618
		}

		/// <summary>
		/// Returns the URL of the first non-legacy entry for the resource. Legacy entries, which
		/// store the resource by name, are never returned, so a domain that holds only the legacy
		/// form gets null here.
		/// </summary>
		public string LoadDeltaRequestUrl(AzureADResource resource)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			string[] values = AdsiHelper.GetAttributeValues<string>(domainDnsObj, "adm-AzureDeltaRequestUrls", true);

			if (values == null)
			{
				return null;
			}

			foreach (string str in values)
			{
				if (DeltaRequestUrlValue.TryParse(str, out DeltaRequestUrlValue value) && !value.Legacy)
				{
					if (value.Resource == resource)
					{
						return value.Url;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Rewrites the whole multi-valued attribute. Entries that don't parse are kept word for
		/// word, entries for other resources are kept, and every parsable entry for this resource,
		/// legacy or not, is dropped before the new one is added. A null or empty url therefore
		/// just removes the resource's entries, and an empty list clears the attribute. Example:
		/// [legacy Users entry u1, Groups entry g1] saved with Users and u2 becomes [g1, new-form
		/// Users entry u2].
		/// </summary>
		public void SaveDeltaRequestUrl(AzureADResource resource, string url)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			string[] oldValues = AdsiHelper.GetAttributeValues<string>(domainDnsObj, "adm-AzureDeltaRequestUrls", true);
			List<string> newValues = new List<string>((oldValues?.Length ?? 0) + 1);

			if (oldValues != null)
			{
				foreach (string str in oldValues)
				{
					if (!DeltaRequestUrlValue.TryParse(str, out DeltaRequestUrlValue value))
					{
						newValues.Add(str);
					}
					else if (value.Resource != resource)
					{
						newValues.Add(str);
					}
				}
			}

			if (!string.IsNullOrEmpty(url))
			{
				DeltaRequestUrlValue value = new DeltaRequestUrlValue(resource, url);
				newValues.Add(value.ToString());
			}

			domainDnsObj.Put("adm-AzureDeltaRequestUrls", newValues.Count == 0 ? null : newValues.ToArray());
			domainDnsObj.SetInfoEx(new[] { "adm-AzureDeltaRequestUrls" });
		}

		/// <summary>
		/// True at the first stored entry that parses as legacy; entries that don't parse are
		/// ignored.
		/// </summary>
		private bool ContainsLegacyDeltaUrl(IAdmObject domainDns)
		{
			foreach (string str in AdsiHelper.GetAttributeValues<string>(domainDns, "adm-AzureDeltaRequestUrls", true) ?? Array.Empty<string>())
			{
				if (DeltaRequestUrlValue.TryParse(str, out DeltaRequestUrlValue value) && value.Legacy)
				{
					return true;
				}

			}

			return false;
		}

		/// <summary>
		/// Looks up the existing backend objects in input order, creates the missing ones unless
		/// the context skips them, then applies properties. Creation fills the shared
		/// BackendSyncedObjects array in place, which is how SaveDirectoryObjects sees the newly
		/// created objects.
		/// </summary>
		public SaveDirectoryObjectResult SaveUsers(IList<User> users, SaveAzureADUserContext context)
		{
			IAdmObject[] backendSyncedObjects = GetSyncedObjects(users);
			SaveDirectoryObjectsInfo<User> operationInfo = new SaveDirectoryObjectsInfo<User>(users, backendSyncedObjects, context, UserPropertyBinder.Instance);

			if (!context.SkipNotExistentObjects)
			{
				EnsureAllBackendUsersCreated(operationInfo);
			}
			SaveDirectoryObjects(operationInfo);

			return operationInfo.Result;
		}

		/// <summary>
		/// Fills msExchRecipientTypeDetails for synced users that have none. Users without an
		/// adm-AzureId are skipped in the same loop that builds both lists, so ids, bound objects
		/// and the recipient types returned for them stay aligned by index. A null array from the
		/// context leaves every user unchanged. Each user with a nonzero mapped value is committed
		/// separately, and room and equipment users sitting directly in the Users container are
		/// then moved to Resources.
		/// </summary>
		public void EnsureRecipientTypeDefinedForAllUsers(SaveAzureADUserContext context)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();
			if (domainDnsObj == null)
			{
				return;
			}

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad("adm-AzureId", "objectGuid", "objectClass")
				.Criteria(Criteria.CreateEmptyValue("msExchRecipientTypeDetails", "adm-AzureSyncedUser"))
				.Build();
			List<string> usersWithoutRecipientType = new List<string>();
			List<IAdmObject> usersWithoutRecipientTypeAdsiObj = new List<IAdmObject>();

			foreach (AdmSearchResult searchResult in searcher)
			{
				string azureId = searchResult.GetValue<string>("adm-AzureId");
				if (string.IsNullOrEmpty(azureId))
				{
					continue;
				}
				usersWithoutRecipientType.Add(azureId);
				usersWithoutRecipientTypeAdsiObj.Add(AdmObjectBinder.BindToObject(searchResult));
			}

			if (usersWithoutRecipientType.Count == 0)
			{
				return;
			}

			ExchangeRecipientType[] recipientTypes = context.GetRecipientTypes(usersWithoutRecipientType);

			List<IAdmObject> roomAndEqipmentList = new List<IAdmObject>(usersWithoutRecipientTypeAdsiObj.Count);

			for (int i = 0; i < usersWithoutRecipientTypeAdsiObj.Count; i++)
			{
				// With no array from the context every type is null, which ToRecipientTypeDetails
				// maps to 0, so nothing is written for that user.
				ExchangeRecipientType? recipientType = recipientTypes == null ? null : recipientTypes[i];
				IAdmObject obj = usersWithoutRecipientTypeAdsiObj[i];
				long recipientTypeDetails = ToRecipientTypeDetails(recipientType);

				if (recipientTypeDetails != 0)
				{
					obj.Put("msExchRecipientTypeDetails", recipientTypeDetails);
					obj.SetInfo();

					// We should move Room and Equipment users to resources container if we have ones in other containers
					if (recipientType == ExchangeRecipientType.RoomMailbox || recipientType == ExchangeRecipientType.EquipmentMailbox)
					{
						roomAndEqipmentList.Add(obj);
					}
				}
			}

			IAdmObject usersContainer = GetWellKnownContainer(AzureADDomainWkContainers.UsersId);
			IAdmObject resourcesContainer = GetWellKnownContainer(AzureADDomainWkContainers.ResourcesId);

			if (roomAndEqipmentList.Count > 0)
			{
				// When both lookups fall back to domainDNS or resolve to the same container, the
				// GUIDs match and nothing moves.
				if (!resourcesContainer.ObjectInfo.ObjectGuid.Equals(usersContainer.ObjectInfo.ObjectGuid))
				{
					IADsContainer resContainer = (IADsContainer)resourcesContainer;
					foreach (IAdmObject resObj in roomAndEqipmentList)
					{
						// Move just current default resource users
						if (resObj.ObjectInfo.DN.Parent.Equals(usersContainer.ObjectInfo.DN))
						{
							resContainer.MoveHere(resObj.ADsPath, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// The user binder and object class select the user variant of SaveDeletedObjects.
		/// </summary>
		public void SaveDeletedUsers(IList<User> directoryObjects, bool deletedPermanently, SaveAzureADObjectContext context)
		{
			SaveDeletedObjects(directoryObjects, deletedPermanently, context,
				UserPropertyBinder.Instance, "adm-AzureSyncedUser");
		}

		/// <summary>
		/// Azure ids of every synced user not flagged adm-AzureIsDeleted, read as stored with no
		/// filtering of empty values.
		/// </summary>
		public IList<string> GetAllAzureUserIds()
		{
			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedUser",
				new SimpleCriteriaItem
				{
					Property = "adm-AzureIsDeleted",
					Operator = "ne",
					Values = { true }
				});

			return GetAllAzureObjectIds(criteria);
		}

		/// <summary>
		/// Same search narrowed to users whose recipient value equals the room or equipment value
		/// from ToRecipientTypeDetails, so the filter stays in step with that mapping.
		/// </summary>
		public IList<string> GetResourceMailboxUserIds()
		{
			CompoundCriteriaItem resourceCriteria = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					new SimpleCriteriaItem
					{
						Property = "adm-AzureIsDeleted",
						Operator = "ne",
						Values = { true }
					},
					new SimpleCriteriaItem
					{
						Property = "msExchRecipientTypeDetails",
						Operator = "eq",
						ValueLogicalOperator = LogicalOperator.Or,
						Values =
						{
							ToRecipientTypeDetails(ExchangeRecipientType.RoomMailbox),
							ToRecipientTypeDetails(ExchangeRecipientType.EquipmentMailbox)
						}
					}
				}
			};
			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedUser", resourceCriteria);

			return GetAllAzureObjectIds(criteria);
		}

		/// <summary>
		/// Returns one hash per input position. idMap keeps only the first index of each id, so
		/// later duplicates stay null, as do ids with no backend user. Example: [a, b, a] with both
		/// users found gives [hash of a, hash of b, null]. No domainDNS gives an empty array rather
		/// than one of input length.
		/// </summary>
		public IList<string> GetUserPhotoHashes(IList<string> azureIds)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();
			if (domainDnsObj == null)
			{
				return Array.Empty<string>();
			}

			SimpleCriteriaItem azureIdsCriteria = new SimpleCriteriaItem()
			{
				Property = "adm-AzureId",
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};

			Dictionary<string, int> idMap = new Dictionary<string, int>();

			// DistinctList is not implemented > filter azureIds manualy.
			for (int i = 0; i < azureIds.Count; i++)
			{
				if (!idMap.ContainsKey(azureIds[i]))
				{
					idMap.Add(azureIds[i], i);
					azureIdsCriteria.AddValue(azureIds[i]);
				}
			}

			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedUser", azureIdsCriteria);
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad(
					"adm-AzureId",
					"adm-AzurePhotoHash")
				.Criteria(criteria).Build();
			var photoHashs = new string[azureIds.Count];

			foreach (AdmSearchResult objResult in searcher)
			{
				string azureId = objResult.GetValue<string>("adm-AzureId");

				if (idMap.TryGetValue(azureId, out int index))
				{
					photoHashs[index] = objResult.GetValue<string>("adm-AzurePhotoHash");
				}
			}

			return photoHashs;
		}

		/// <summary>
		/// Null when the store has no user with that id; the select expression limits which
		/// properties are filled.
		/// </summary>
		public User GetAzureUser(string azureId, Expression<Func<User, object>> selectExpression)
		{
			IList<User> users = GetAzureUsers(new[] { azureId }, selectExpression);

			if (users.Count == 0)
			{
				return null;
			}

			return users[0];
		}

		public IList<User> GetAzureUsers(IEnumerable<string> azureIds, Expression<Func<User, object>> selectExpression)
		{
			return GetAzureUsers(azureIds, AzureADExtensions.ExtractPropertyNames(selectExpression));
		}

		/// <summary>
		/// An empty id sequence returns an empty array without a search. Otherwise one OR filter
		/// over adm-AzureId covers every id, and the results come back in search order, not input
		/// order.
		/// </summary>
		public IList<User> GetAzureUsers(IEnumerable<string> azureIds, IEnumerable<string> azureProperties)
		{
			UserPropertyBinder propertyBinder = UserPropertyBinder.Instance;
			SimpleCriteriaItem azureIdsCriteria = new SimpleCriteriaItem()
			{
				Property = "adm-AzureId",
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};

			foreach (string azureId in azureIds)
			{
				azureIdsCriteria.AddValue(azureId);
			}

			if (azureIdsCriteria.Values.Count == 0)
			{
				return Array.Empty<User>();
			}

			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedUser", azureIdsCriteria);

			return GetAzureObjects(propertyBinder, azureProperties.ToList(), criteria);
		}

		/// <summary>
		/// Lists non-deleted synced users and, when requested, only those flagged
		/// adm-AzureWaitingForSyncAfterRestore. A null parameters object adds no extra filter.
		/// </summary>
		public IList<User> GetAzureUsers(GetAzureObjectsParams parameters, Expression<Func<Group, object>> selectExpression)
		{
			CompoundCriteriaItem filterCriteria = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					new SimpleCriteriaItem
					{
						Property = "adm-AzureIsDeleted",
						Operator = "ne",
						Values = { true }
					}
				}
			};

			if (parameters != null && parameters.WaitingForSyncAfterRestore)
			{
				filterCriteria.Add(new SimpleCriteriaItem
				{
					Property = "adm-AzureWaitingForSyncAfterRestore",
					Operator = "eq",
					Values = { true }
				});
			}

			Criteria criteria = new Criteria(filterCriteria, "adm-AzureSyncedUser");

			UserPropertyBinder propertyBinder = UserPropertyBinder.Instance;

			return GetAzureObjects(propertyBinder, AzureADExtensions.ExtractPropertyNames(selectExpression).ToArray(), criteria);
		}

		/// <summary>
		/// Writes the photo hash and bytes to the user's backend object in one commit;
		/// adm-AzureWhenChanged is stamped only when requested.
		/// </summary>
		public void SaveUserPhoto(string azureId, AzureADPhoto photo, bool updateWhenChanged = false)
		{
			string photoHash = photo.PhotoHash;
			byte[] photoBytes = photo.PhotoBytes;
			string[] azureIds = new[] { azureId };
			IAdmObject[] userObjs = GetSyncedObjects(azureIds);

			// An empty azureId or a missing object gives one null entry and returns early, as
			// does a missing domainDNS, which gives zero objects.
			if (userObjs.Length != 1 || userObjs[0] == null)
			{
				return;
			}

			IAdmObject userObj = userObjs[0];
			userObj.Put("adm-AzurePhotoHash", photoHash);
			userObj.Put("thumbnailPhoto", photoBytes);

			if (updateWhenChanged)
			{
				userObj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
			}

			userObj.SetInfo();
		}

		/// <summary>
		/// A null parent path creates the OU directly under domainDNS; otherwise the parent is
		/// converted to internal form and bound with the deleted-objects container excluded. The OU
		/// is committed with fresh ids and timestamps before the modifications are applied through
		/// SaveProperties, which commits again. Returns the new OU's external path, or null if its
		/// DN has no external form.
		/// </summary>
		public AdsPath CreateOU(string rdn, AdsPath parentPath, IReadOnlyCollection<PropertyModification> mods)
		{
			IAdmObject parent = parentPath == null ?
				GetDomainDnsObj() :
				(IAdmObject)BindToObject(DNConvert.ToInternalAdsPath(parentPath), true);

			IAdmObject obj = (IAdmObject)((IADsContainer)parent).Create("adm-AzureOrganizationalUnit", rdn);
			SetNewObjectDefaultProperties(obj);
			obj.SetInfo();

			SaveProperties(obj, mods.ToArray());

			return CreateExternalPath(obj.ObjectInfo.Path.DN);
		}

		/// <summary>
		/// Both paths are converted to internal form, and the target is bound with direct children
		/// of the deleted-objects container excluded.
		/// </summary>
		public void Move(AdsPath objectPath, AdsPath targetPath)
		{
			ExceptionHelper.ThrowIfNull(targetPath, "targetPath");

			IADsContainer target = (IADsContainer)BindToObject(DNConvert.ToInternalAdsPath(targetPath), true);
			AdsPath internalObjectPath = DNConvert.ToInternalAdsPath(objectPath);

			target.MoveHere(internalObjectPath.ToString(), null);
		}

		/// <summary>
		/// Empty mods return before any path conversion or bind. An unconvertible path or a missing
		/// object raises the no-such-object exception, while objects inside the deleted-objects
		/// container are accepted here.
		/// </summary>
		public void SaveProperties(AdsPath objectPath, params PropertyModification[] mods)
		{
			ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
			ExceptionHelper.ThrowIfNull(mods, "mods");

			if (mods.Length == 0)
			{
				return;
			}

			AdsPath internalObjectPath = DNConvert.ToInternalAdsPath(objectPath);

			if (internalObjectPath == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			IAdmObject obj = BindToObject(internalObjectPath, false);
			if (obj == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			SaveProperties(obj, mods);
		}

		/// <summary>
		/// Finds the object by Azure id; a missing object throws DirectoryObjectNotFoundException.
		/// Empty mods return before the lookup.
		/// </summary>
		public void SaveProperties(string azureId, params PropertyModification[] mods)
		{
			if (mods.Length == 0)
			{
				return;
			}

			IAdmObject obj = GetSyncedObject(azureId);

			if (obj == null)
			{
				throw new DirectoryObjectNotFoundException();
			}

			SaveProperties(obj, mods);
		}

		/// <summary>
		/// Wraps a single UTC-time update of adm-AzureWhenChanged into the path-based
		/// SaveProperties.
		/// </summary>
		public void SaveWhenChanged(AdsPath objectPath, DateTime value)
		{
			PropertyModification mod = new PropertyModification(
				"adm-AzureWhenChanged",
				ADSTYPEENUM.ADSTYPE_UTC_TIME,
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
				value);

			SaveProperties(objectPath, mod);
		}

		/// <summary>
		/// Maps each external property to its backend attribute and stages it with PutEx, then
		/// commits everything with one SetInfo at the end. Clear operations pass null values. Three
		/// cases change the values: name keeps the object's Azure id in the RDN value, co also
		/// writes c from the resolved country name, and DN-syntax values are converted to internal
		/// DNs, with those that can't be converted dropped.
		/// </summary>
		private void SaveProperties(IAdmObject obj, params PropertyModification[] mods)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");
			ExceptionHelper.ThrowIfNull(mods, "mods");

			foreach (PropertyModification mod in mods)
			{
				string backendProperty = AzureADAttributeMap.ToBackendAttribute(mod.PropertyName);

				object[] values = null;

				if (mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
				{
					// The test uses the mapped backend name, so any external property that maps to
					// name takes this path. Example: renaming an object whose DN carries Azure id
					// X to Sales stores new AzureADRdnValue(X, Sales, cn).ToString(); a DN with no
					// Azure id stores the plain text.
					if (backendProperty.Equals("name", StringComparison.OrdinalIgnoreCase))
					{
						// In this case the value must be unchanged for all synced objects
						string azureId = AzureADRdnValue.ExtractAzureId(obj.ObjectInfo.DN);
						values = new object[] { string.IsNullOrEmpty(azureId) ? mod.GetValue<string>() : new AzureADRdnValue(azureId, mod.GetValue<string>(), "cn").ToString() };
					}
					else if (mod.PropertyName.Equals("co", StringComparison.OrdinalIgnoreCase) &&
						mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
					{
						values = mod.Values.ToArray();

						// Set "c" attribute based on "countryOrRegion" value
						string countryOrRegionValue = mod.GetValue<string>();
						CountryNameResolver.Instance.TryResolve(countryOrRegionValue, out string countryName);

						PropertyModification cMod = string.IsNullOrEmpty(countryName) ?
							new PropertyModification(
								"c",
								ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
								ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
								null) :
							new PropertyModification(
								"c",
								ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
								ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
								countryName);

						((IADsPropertyList)obj).PutPropertyItem(cMod.ToPropertyEntry());
					}
					else if (IsDnSyntax(backendProperty))
					{
						// Non-string values are dropped along with DNs that have no internal form;
						// if nothing survives, an empty array is put.
						List<object> values2 = new List<object>(mod.Values.Count);

						foreach (object value in mod.Values)
						{
							if (value is string dn)
							{
								dn = DNConvert.ToInternalDN(dn);
								if (!string.IsNullOrEmpty(dn))
								{
									values2.Add(dn);
								}
							}
						}

						values = values2.ToArray();
					}
					else
					{
						values = mod.Values.ToArray();
					}
				}

				obj.PutEx(mod.ControlCode, backendProperty, values);
			}

			obj.SetInfo();
		}

		/// <summary>
		/// Binds loading only the requested attribute, and treats a direct child of the
		/// deleted-objects container as missing. propertyName is used as given, not mapped through
		/// AzureADAttributeMap.
		/// </summary>
		public T GetPropertyValue<T>(AdsPath objectPath, string propertyName, T defaultValue)
		{
			ExceptionHelper.ThrowIfNull(objectPath, "objectPath");

			IAdmObject obj = BindToObject(DNConvert.ToInternalAdsPath(objectPath), true, new[] { propertyName });

			if (obj == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			return ((IADsPropertyList)obj).GetAttributeValue(propertyName, defaultValue);
		}

		/// <summary>
		/// For DN-syntax attributes a string value is converted to internal form first, and a DN
		/// with no internal counterpart returns false without binding the object. The comparison
		/// itself runs against the mapped backend attribute.
		/// </summary>
		public bool ComparePropertyValue(AdsPath objectPath, string propertyName, object value)
		{
			ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			string backendProperty = AzureADAttributeMap.ToBackendAttribute(propertyName);

			if (IsDnSyntax(backendProperty))
			{
				if (value is string stringValue)
				{
					value = DNConvert.ToInternalDN(stringValue);
					if (value == null)
					{
						return false;
					}
				}
			}

			IAdmObject obj = BindToObject(DNConvert.ToInternalAdsPath(objectPath), true);

			if (obj == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			return obj.Compare(backendProperty, value);
		}

		/// <summary>
		/// Scans every non-deleted synced user and keeps the largest adm-AzureLastLogonTimestamp. A
		/// maximum of 0, which includes no users or no values, returns null; otherwise the raw
		/// value is converted by AdsiConvert and returned as UTC.
		/// </summary>
		public DateTime? GetMaxAzureADLastLogonTimestamp()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedUser",
				new SimpleCriteriaItem
				{
					Property = "adm-AzureIsDeleted",
					Operator = "ne",
					Values = { true }
				});

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad("adm-AzureLastLogonTimestamp")
				.Criteria(criteria)
				.Build();

			long lastestLogonTimestamp = 0;

			foreach (AdmSearchResult objResult in searcher)
			{
				var value = objResult.GetValue<long?>("adm-AzureLastLogonTimestamp");
				if (value != null && value > lastestLogonTimestamp)
				{
					lastestLogonTimestamp = value.Value;
				}
			}

			if (lastestLogonTimestamp == 0)
			{
				return null;
			}

			return AdsiConvert.ToDateTime(lastestLogonTimestamp).ToUniversalTime();
		}

		/// <summary>
		/// recipientTypes is read at the same index as azureIds, so both lists must line up. Users
		/// that aren't found are skipped, and so are types that ToRecipientTypeDetails maps to 0. A
		/// user is written and committed only when its stored value differs, with a missing value
		/// read as 0. Returns true when at least one user changed.
		/// </summary>
		public bool SaveUserRecipientTypes(IList<string> azureIds, IList<ExchangeRecipientType> recipientTypes)
		{
			IAdmObject[] objs = GetSyncedObjects(azureIds, new[] { "msExchRecipientTypeDetails" });
			bool changed = false;

			for (int i = 0; i < objs.Length; i++)
			{
				IAdmObject obj = objs[i];

				if (obj == null)
				{
					continue;
				}

				ExchangeRecipientType newRecipientType = recipientTypes[i];
				long newRecipientTypeDetails = ToRecipientTypeDetails(newRecipientType);

				if (newRecipientTypeDetails == 0)
				{
					continue;
				}

#pragma warning disable CS0618
				IADsLargeInteger recipientTypeDetails = AdsiHelper.GetAttributeValue<IADsLargeInteger>(
					(IADsPropertyList)obj, "msExchRecipientTypeDetails", null);
#pragma warning restore CS0618

				if ((recipientTypeDetails == null ? (long)0 : AdsLargeInteger.ToInt64(recipientTypeDetails)) != newRecipientTypeDetails)
				{
					obj.Put("msExchRecipientTypeDetails", newRecipientTypeDetails);
					obj.SetInfo();
					changed = true;
				}
			}

			return changed;
		}

		/// <summary>
		/// Like SaveUserRecipientTypes, but for msExchResourceCapacity with capacities aligned to
		/// azureIds. A missing stored value reads as 0 and a null new capacity compares as 0.
		/// </summary>
		public bool SaveResourceCapacities(IList<string> azureIds, int?[] capacities)
		{
			IAdmObject[] objs = GetSyncedObjects(azureIds, new[] { "msExchResourceCapacity" });
			bool changed = false;

			for (int i = 0; i < objs.Length; i++)
			{
				IAdmObject obj = objs[i];

				if (obj == null)
				{
					continue;
				}

				int? newCapacity = capacities[i];

				int capacity = AdsiHelper.GetAttributeValue((IADsPropertyList)obj, "msExchResourceCapacity", 0);

				if (capacity != newCapacity.GetValueOrDefault())
				{
					obj.Put("msExchResourceCapacity", newCapacity);
					obj.SetInfo();
					changed = true;
				}
			}

			return changed;
		}

		/// <summary>
		/// New groups go to the context's parent container when one is given, else to the
		/// well-known Groups container. That container is resolved even when the context skips
		/// creation.
		/// </summary>
		public SaveDirectoryObjectResult SaveGroups(IList<Group> groups, SaveAzureADObjectContext context)
		{
			IAdmObject[] backendSyncedObjects = GetSyncedObjects(groups);
			IADsContainer parent = context.ParentPath != null ?
				(IADsContainer)BindToObject(DNConvert.ToInternalAdsPath(context.ParentPath), true) :
				(IADsContainer)GetWellKnownContainer(AzureADDomainWkContainers.GroupsId);
			SaveDirectoryObjectsInfo<Group> operationInfo = new SaveDirectoryObjectsInfo<Group>(groups, backendSyncedObjects, context, GroupPropertyBinder.Instance);

			if (!context.SkipNotExistentObjects)
			{
				EnsureAllBackendObjectsCreated(operationInfo, "adm-AzureSyncedGroup", parent);
			}
			SaveDirectoryObjects(operationInfo);

			return operationInfo.Result;
		}

		public void SaveDeletedGroups(IList<Group> directoryObjects, bool deletedPermanently, SaveAzureADObjectContext context)
		{
			SaveDeletedObjects(directoryObjects, deletedPermanently, context,
				GroupPropertyBinder.Instance, "adm-AzureSyncedGroup");
		}

		/// <summary>
		/// Azure ids of every synced group not flagged adm-AzureIsDeleted, read as stored.
		/// </summary>
		public IList<string> GetAllAzureGroupIds()
		{
			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedGroup",
				new SimpleCriteriaItem
				{
					Property = "adm-AzureIsDeleted",
					Operator = "ne",
					Values = { true }
				});

			return GetAllAzureObjectIds(criteria);
		}

		public Group GetAzureGroup(string azureId, Expression<Func<Group, object>> selectExpression)
		{
			IList<Group> groups = GetAzureGroups(new[] { azureId }, selectExpression);

			if (groups.Count == 0)
			{
				return null;
			}

			return groups[0];
		}

		public IList<Group> GetAzureGroups(IEnumerable<string> azureIds, Expression<Func<Group, object>> selectExpression)
		{
			return GetAzureGroups(azureIds, AzureADExtensions.ExtractPropertyNames(selectExpression));
		}

		public IList<Group> GetAzureGroups(IEnumerable<string> azureIds, IEnumerable<string> azureProperties)
		{
			GroupPropertyBinder propertyBinder = GroupPropertyBinder.Instance;
			SimpleCriteriaItem azureIdsCriteria = new SimpleCriteriaItem()
			{
				Property = "adm-AzureId",
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};
			foreach (string azureId in azureIds)
			{
				azureIdsCriteria.AddValue(azureId);
			}

			if (azureIdsCriteria.Values.Count == 0)
			{
				return Array.Empty<Group>();
			}

			Criteria criteria = new Criteria();
			criteria.AddType("adm-AzureSyncedGroup", azureIdsCriteria);

			return GetAzureObjects(propertyBinder, azureProperties.ToList(), criteria);
		}

		/// <summary>
		/// Every filter is ANDed with not-deleted: group types as an OR over their integer values,
		/// pending-property names as an OR on adm-SyncPendingProperties, and the restore-waiting
		/// flag. Null or empty type and property lists add nothing.
		/// </summary>
		public IList<Group> GetAzureGroups(GetAzureGroupsParams parameters, Expression<Func<Group, object>> selectExpression)
		{
			CompoundCriteriaItem filterCriteria = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					new SimpleCriteriaItem
					{
						Property = "adm-AzureIsDeleted",
						Operator = "ne",
						Values = { true }
					}
				}
			};

			if (parameters != null)
			{
				if (!parameters.GroupTypes.IsNullOrEmpty())
				{
					SimpleCriteriaItem groupTypesCriteria = new SimpleCriteriaItem
					{
						Property = "adm-AzureGroupType",
						Operator = "eq",
						ValueLogicalOperator = LogicalOperator.Or,
					};
					groupTypesCriteria.AddValues(parameters.GroupTypes.Cast<int>());
					filterCriteria.Add(groupTypesCriteria);
				}

				if (!parameters.SyncPendingProperties.IsNullOrEmpty())
				{
					SimpleCriteriaItem propertiesCriteria = new SimpleCriteriaItem
					{
						Property = "adm-SyncPendingProperties",
						Operator = "eq",
						ValueLogicalOperator = LogicalOperator.Or,
					};
					propertiesCriteria.AddValues(parameters.SyncPendingProperties);
					filterCriteria.Add(propertiesCriteria);
				}

				if (parameters.WaitingForSyncAfterRestore)
				{
					filterCriteria.Add(new SimpleCriteriaItem
					{
						Property = "adm-AzureWaitingForSyncAfterRestore",
						Operator = "eq",
						Values = { true }
					});
				}
			}

			Criteria criteria = new Criteria(filterCriteria, "adm-AzureSyncedGroup");

			GroupPropertyBinder propertyBinder = GroupPropertyBinder.Instance;

			return GetAzureObjects(propertyBinder, AzureADExtensions.ExtractPropertyNames(selectExpression).ToArray(), criteria);
		}

		/// <summary>
		/// Looks up the groups, then marks the properties on each one found. An exception for one
		/// object is swallowed so the rest are still marked, and an empty property list returns
		/// before any lookup.
		/// </summary>
		public void MarkPropertiesAsPendingForSync(IList<string> azureIds, Expression<Func<Group, object>> properties)
		{
			string[] propertyNames = AzureADExtensions.ExtractPropertyNames(properties).ToArray();

			if (propertyNames.Length == 0)
			{
				return;
			}

			IAdmObject[] objs = GetSyncedObjects(azureIds);

			foreach (IAdmObject obj in objs)
			{
				if (obj == null)
				{
					continue;
				}

				try
				{
					GroupPropertyBinder.Instance.MarkPropertiesAsPendingForSync(propertyNames, obj);
				}
				catch (Exception) // Can be attempt to save attribute in discarded schema or something else. Ignore.
				{
				}
			}
		}

		/// <summary>
		/// Marks the names on every synced user or on every synced group; any other resource value
		/// returns without a change.
		/// </summary>
		public void MarkPropertiesAsPendingForSync(AzureADResource resource, IEnumerable<string> propertyNames)
		{
			Criteria criteria = new Criteria();
			switch (resource)
			{
				case AzureADResource.Users:
					criteria.AddType("adm-AzureSyncedUser");
					break;
				case AzureADResource.Groups:
					criteria.AddType("adm-AzureSyncedGroup");
					break;
				default:
					return;
			}

			MarkPropertiesAsPendingForSync(criteria, propertyNames.ToArray());
		}

		/// <summary>
		/// Splits large id sets into several searches of at most maxFilterItems ids each; an empty
		/// collection returns at once.
		/// </summary>
		public void MarkPropertiesAsPendingForSync(ICollection<string> azureIds, IEnumerable<string> propertyNames)
		{
			if (azureIds.Count == 0)
			{
				return;
			}

			string[] propertyNamesArray = propertyNames.ToArray();

			// Several queries in case if Azure ids count is big. Known limit of criteria length is 64Kb
			//
			// Known issue: Windows Server 2008 R2 x64 won't build bitmap in memory for optimization if count of values is more than some limit.
			// It can be several thousands. This leads to use flat list of values in filter. This affects search performance significantly.
			// Windows Server 2012 R2 x64 doesn't have this issue.
			const int maxFilterItems = 1000;

			if (azureIds.Count < maxFilterItems)
			{
				Criteria criteria = Criteria.Create("adm-AzureId", azureIds);
				MarkPropertiesAsPendingForSync(criteria, propertyNamesArray);
				return;
			}

			int idsLeft = azureIds.Count;

			string[] bufferArray = new string[maxFilterItems];
			int filledIndex = 0;

			foreach (string id in azureIds)
			{
				bufferArray[filledIndex] = id;
				filledIndex += 1;
				idsLeft -= 1;

				if (filledIndex == bufferArray.Length)
				{
					Criteria criteria = Criteria.Create("adm-AzureId", bufferArray);
					MarkPropertiesAsPendingForSync(criteria, propertyNamesArray);

					filledIndex = 0;
					// After each flush the buffer shrinks to the remaining count once fewer than
					// 1000 ids are left, so the last flush fires exactly on the final id. Example:
					// 2500 ids flush at 1000 and 2000, then the buffer becomes 500 long and
					// flushes at 2500; the leftover zero-length buffer is never used.
					int thisStepLength = Math.Min(maxFilterItems, idsLeft);

					if (thisStepLength != bufferArray.Length)
					{
						bufferArray = new string[thisStepLength];
					}
				}
			}
		}

		/// <summary>
		/// Adds the adm-SyncPendingPropertiesObject class when it is absent, then appends the
		/// names. SetInfoEx commits just the attributes that were actually touched, either one or
		/// two.
		/// </summary>
		public static void MarkPropertiesAsPendingForSync(IAdmObject obj, IEnumerable<string> propertyNames)
		{
			List<string> modifiedPropertyNames = new List<string>(2);

			// Modifying readonly object is performed per-property. This code is rare executed (create, move/rename with provide/deprovide),
			// so ADSI behavior is fine here.
			if (!obj.Compare("objectClass", "adm-SyncPendingPropertiesObject"))
			{
				obj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
					"objectClass",
					new[] { "adm-SyncPendingPropertiesObject" });

				modifiedPropertyNames.Add("objectClass");
			}

			obj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
				"adm-SyncPendingProperties",
				propertyNames.ToArray());
			modifiedPropertyNames.Add("adm-SyncPendingProperties");

			obj.SetInfoEx(modifiedPropertyNames.ToArray());
		}

		public void UnmarkPropertiesAsPendingForSync(AzureADResource resource, IEnumerable<string> propertyNames)
		{
			Criteria criteria = new Criteria();
			switch (resource)
			{
				case AzureADResource.Users:
					criteria.AddType("adm-AzureSyncedUser");
					break;
				case AzureADResource.Groups:
					criteria.AddType("adm-AzureSyncedGroup");
					break;
				default:
					return;
			}

			UnmarkPropertiesAsPendingForSync(criteria, propertyNames.ToArray());
		}

		/// <summary>
		/// Objects without the marker class are left alone. Otherwise the names are removed from
		/// adm-SyncPendingProperties and only that attribute is committed; the marker class itself
		/// stays.
		/// </summary>
		public static void UnmarkPropertiesAsPendingForSync(IAdmObject obj, IEnumerable<string> propertyNames)
		{
			if (!obj.Compare("objectClass", "adm-SyncPendingPropertiesObject"))
			{
				return;
			}

			obj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
				"adm-SyncPendingProperties",
				propertyNames.ToArray());
			obj.SetInfoEx(new object[] { "adm-SyncPendingProperties" });
		}

		/// <summary>
		/// Searches under domainDNS with the given criteria and marks each hit in turn. The results
		/// are read into an array first, so every write happens after the search has finished. Null
		/// or empty names, or no domainDNS, do nothing.
		/// </summary>
		private void MarkPropertiesAsPendingForSync(Criteria criteria, string[] propertyNames)
		{
			if (propertyNames.IsNullOrEmpty())
			{
				return;
			}

			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad("objectClass", "objectGuid")
				.Criteria(criteria)
				.Build();

			foreach (AdmSearchResult objResult in searcher.ToArray()) // Replication disk storage (NTDS\*) size can grow significantly in case of synchronous attribute modifications (slower replication)
			{
				IAdmObject obj = AdmObjectBinder.BindToObject(objResult);
				MarkPropertiesAsPendingForSync(obj, propertyNames);
			}
		}

		/// <summary>
		/// Mirror of the marking search: it reads all hits first, then removes the names from each
		/// object, one object at a time.
		/// </summary>
		private void UnmarkPropertiesAsPendingForSync(Criteria criteria, string[] propertyNames)
		{
			if (propertyNames.IsNullOrEmpty())
			{
				return;
			}

			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			// Unmark certain properties only for objects that are marked as pending for sync
			criteria = criteria.MergeWith(Criteria.Create("objectClass", "adm-SyncPendingPropertiesObject"), LogicalOperator.And);

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad("objectClass", "objectGuid")
				.Criteria(criteria)
				.Build();

			foreach (AdmSearchResult objResult in searcher.ToArray()) // Replication disk storage (NTDS\*) size can grow significantly in case of synchronous attribute modifications (slower replication)
			{
				IAdmObject obj = AdmObjectBinder.BindToObject(objResult);
				UnmarkPropertiesAsPendingForSync(obj, propertyNames);
			}
		}

		/// <summary>
		/// Reads assignedLicenses, where each value is XML parsed by
		/// AzureADAssignedLicense.FromXml. An unconvertible path throws. An object that can't be
		/// bound, or sits directly in the deleted-objects container, gives an empty array. Values
		/// that fail to parse are dropped.
		/// </summary>
		public AzureADAssignedLicense[] GetUserAssignedLicenses(AdsPath objectPath)
		{
			AdsPath internalObjectPath = DNConvert.ToInternalAdsPath(objectPath);

			if (internalObjectPath == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			IAdmObject obj = BindToObject(internalObjectPath, true, new[] { "assignedLicenses" });

			if (obj == null)
			{
				return Array.Empty<AzureADAssignedLicense>();
			}

#pragma warning disable CS0618
			string[] values = ((IADsPropertyList)obj).GetAttributeValues<string>("assignedLicenses");
#pragma warning restore CS0618

			if (values == null || values.Length == 0)
			{
				return Array.Empty<AzureADAssignedLicense>();
			}

			List<AzureADAssignedLicense> result = new List<AzureADAssignedLicense>(values.Length);

			foreach (string str in values)
			{
				try
				{
					AzureADAssignedLicense value = AzureADAssignedLicense.FromXml(str);
					result.Add(value);
				}
				catch (Exception)
				{
					// Ignore invalid values
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Writes the mapped recipient value and commits at once. A type not listed in
		/// ToRecipientTypeDetails writes 0.
		/// </summary>
		public void SetRecipientType(AdsPath objectPath, ExchangeRecipientType recipientType)
		{
			long mdd = ToRecipientTypeDetails(recipientType);
			AdsPath internalObjectPath = DNConvert.ToInternalAdsPath(objectPath);

			if (internalObjectPath == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			IADs obj = (IADs)BindToObject(internalObjectPath, true);

			if (obj == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			obj.Put("msExchRecipientTypeDetails", mdd);
			obj.SetInfo();
		}

		/// <summary>
		/// False when no synced object has that id; otherwise true only if the object is a direct
		/// child of the deleted-objects container.
		/// </summary>
		public bool IsUnderDeletedObjectsContainer(string azureId)
		{
			IAdmObject obj = GetSyncedObject(azureId);

			if (obj == null)
			{
				return false;
			}

			return IsUnderDeletedObjectsContainer(obj);
		}

		/// <summary>
		/// Moves an object into the deleted-objects container and records its former parent. An
		/// object already directly in that container binds as missing and throws. A leaf value
		/// already containing |ID: keeps its RDN, since newObjectRdn stays null. Any other leaf
		/// gets a value built by AzureADRdnValue from the object's id (adm-ObjectID, else
		/// objectGuid, in D format) and its old leaf value. The deleted flags and whenChanged are
		/// staged on the moved object and committed after the move.
		/// </summary>
		public void MoveToDeletedObjects(AdsPath objectPath)
		{
			AdsPath internalObjectPath = DNConvert.ToInternalAdsPath(objectPath);

			if (internalObjectPath == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			IAdmObject obj = BindToObject(internalObjectPath, true);

			if (obj == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			DN dn = obj.ObjectInfo.DN;
			string lastKnownContainerDN = dn.Parent.ToString();
			string newObjectRdn = null;

			if (!dn.Leaf.Value.Contains("|ID:"))
			{
				Guid? objectId = AdsiHelper.GetGuidAttributeValue(obj, "adm-ObjectID", false);

				if (objectId == null)
				{
					objectId = obj.ObjectInfo.ObjectGuid;
				}

				string readableId = new AzureADRdnValue(
					objectId.Value.ToString("D", CultureInfo.InvariantCulture),
					dn.Leaf.Value,
					"ou")
					.ToString();
				newObjectRdn = new Rdn(dn.Leaf.Type, readableId).ToString();
			}

			IAdmObject movedObject = (IAdmObject)((IADsContainer)GetDeletedObjectContainer()).MoveHere(obj.ADsPath, newObjectRdn);
			UpdatePropertiesOnMoveToDeletedObjects(movedObject, lastKnownContainerDN);

			movedObject.SetInfo();
		}

		/// <summary>
		/// Restores an object from the deleted-objects container into containerPath. The object is
		/// bound without excluding the deleted container, while the target is bound with direct
		/// children of that container excluded. For OUs, the RDN (the new one or else the current
		/// one) loses its |ID: suffix. For other objects, a new RDN without |ID: gets the object's
		/// Azure id wrapped in through AzureADRdnValue. The restore flags are staged on the moved
		/// object and committed, and its new external path is returned.
		/// </summary>
		public AdsPath MoveFromDeletedObjects(AdsPath objectPath, string newRdn, AdsPath containerPath)
		{
			AdsPath internalObjectPath = DNConvert.ToInternalAdsPath(objectPath);

			if (internalObjectPath == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			IAdmObject obj = BindToObject(internalObjectPath, false);

			if (obj == null)
			{
				throw new NoSuchObjectExceptionBuilder(objectPath).CreateException();
			}

			AdsPath internalTargetPath = DNConvert.ToInternalAdsPath(containerPath);

			if (internalTargetPath == null)
			{
				throw new NoSuchObjectExceptionBuilder(containerPath).CreateException();
			}

			IADsContainer targetParent = (IADsContainer)BindToObject(internalTargetPath, true);

			if (targetParent == null)
			{
				throw new NoSuchObjectExceptionBuilder(internalTargetPath).CreateException();
			}

			if (((IADs)obj).Class.Equals("adm-AzureOrganizationalUnit", StringComparison.OrdinalIgnoreCase))
			{
				Rdn dn = string.IsNullOrEmpty(newRdn) ? obj.ObjectInfo.DN.Leaf : new Rdn(newRdn);
				string oldValue = dn.Value;

				if (oldValue.Contains("|ID:"))
				{
					string readableValue = Transform.RemoveNonReadableSuffixFromRdnValue(oldValue);
					newRdn = new Rdn(dn.Type, readableValue).ToString();
				}
			}
			else if (!string.IsNullOrEmpty(newRdn) && !newRdn.Contains("|ID:"))
			{
				// Rename was not applied to deleted object. Because objects can be restored at any point, rename should be
				// applied after restore.
				string azureId = AzureADRdnValue.ExtractAzureId(obj.ObjectInfo.DN);
				Rdn dn = new Rdn(newRdn);
				AzureADRdnValue rdnValue = new AzureADRdnValue(azureId, dn.Value, "cn");
				newRdn = new Rdn(dn.Type, rdnValue.ToString()).ToString();
			}

			IAdmObject movedObject = (IAdmObject)targetParent.MoveHere(obj.ADsPath, newRdn);
			UpdatePropertiesOnMoveFromDeletedObjects(movedObject, updateWhenChanged: false);
			movedObject.SetInfo();

			return CreateExternalPath(movedObject.ObjectInfo.Path.DN);
		}

		/// <summary>
		/// Deletes, with their subtrees, entries in the deleted-objects container that match one of
		/// two rules: OUs created before now minus storagePeriod, or objects of any class that are
		/// permanently deleted and created before that cutoff. Example: a 30-day period removes
		/// matching entries whose adm-AzureWhenCreated is more than 30 days before the call. Each
		/// failure becomes a message naming the object and the run goes on; errors is null when
		/// every delete succeeded.
		/// </summary>
		public void CleanupDeletedObjects(TimeSpan storagePeriod, out string[] errors)
		{
			DateTime createdIsOlderThan = DateTime.Now - storagePeriod;

			SimpleCriteriaItem filterCriteria = new SimpleCriteriaItem
			{
				Property = "adm-AzureWhenCreated",
				Operator = "lt",
				Values = { createdIsOlderThan }
			};
			Criteria searchCriteria = new Criteria(new Dictionary<string, CompoundCriteriaItem>
			{
				{
					"adm-AzureOrganizationalUnit",
					new CompoundCriteriaItem
					{
						Items = { filterCriteria }
					}
				},
				{
					"*",
					new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
						{
							new SimpleCriteriaItem
							{
								Property = "adm-AzureIsDeletedPermanently",
								Operator = "eq",
								Values = { true }
							},
							filterCriteria
						}
					}
				}
			});
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(GetDeletedObjectContainer().ObjectInfo.Path)
				.Criteria(searchCriteria)
				.AddPropertiesToLoad("objectClass", "objectGuid")
				.Build();

			List<string> errorList = null;

			foreach (AdmSearchResult searchResult in searcher)
			{
				try
				{
					((IADsDeleteOps)AdmObjectBinder.BindToObject(searchResult)).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
				}
				catch (Exception e)
				{
					string readableObjName;

					// DN.IsValid guards the DN parse; an invalid DN falls back to the raw path
					// text in the message.
					if (DN.IsValid(searchResult.AdsPath.DN))
					{
						readableObjName = DisplayNameBuilder.GetNameOnly(new DN(searchResult.AdsPath.DN), ServiceContext.Instance);
					}
					else
					{
						readableObjName = searchResult.AdsPath.ToString();
					}

					if (errorList == null)
					{
						errorList = new List<string>();
					}

					string errorTemplate = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorDeleteObjTemplate, FormattedMessageUtils.EncloseObjectName(readableObjName, false));
					errorList.Add($"{errorTemplate} {e.Message}");
				}
			}

			errors = errorList?.ToArray();
		}

		/// <summary>
		/// Deletes synced users and groups anywhere under domainDNS whose name lacks |ID:. Results
		/// are collected before any delete, and a delete that finds the object already gone is
		/// ignored; any other error ends the run.
		/// </summary>
		public void DeleteOrphanedSyncedObjects()
		{
			SimpleCriteriaItem orphanedFilter = new SimpleCriteriaItem
			{
				Property = "name",
				Operator = "notContains",
				Values = { "|ID:" }
			};

			Criteria criteria = new Criteria();
			criteria
				.AddType("adm-AzureSyncedUser", orphanedFilter)
				.AddType("adm-AzureSyncedGroup", orphanedFilter.Clone());

			foreach (AdmSearchResult searchResult in DirectorySearcherBuilder.Default(
				new AdsPath(BackendInfo.Instance.Server, DomainDnsDN))
				.Criteria(criteria)
				.AddPropertiesToLoad("objectGuid", "objectClass")
				.Build().ToArray())
			{
				IAdmObject obj = AdmObjectBinder.BindToObject(searchResult);

				try
				{
					((IADsDeleteOps)obj).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
				}
				catch (COMException e) when (e.HResult == ComHresult.FromWin32(errorDsNoSuchObject))
				{
					// Object was modified/restored since delete - ignore
				}
			}
		}

		/// <summary>
		/// Queues asynchronous removal of the whole domainDNS subtree and drops the cached
		/// bindings, so later calls bind again and see domainDNS missing once removal completes.
		/// Does nothing when domainDNS isn't there.
		/// </summary>
		public void DeleteAllObjects()
		{
			if (GetDomainDnsObj() != null)
			{
				BackendObjectAsyncRemover.ForReplicatedPartition.DeleteObjectsAsync(domainDnsDN);

				domainDnsObj = null;
				deletedObjectContainer = null;
				wellKnownObjects.Clear();
			}
		}

		/// <summary>
		/// Records the highest uSNCreated among synced users and groups as the conflict watermark
		/// in AzureADDomainInfoLocalStore. It first asks for one result sorted descending. If the
		/// server rejects that with errorDsUnavailableCritExtension, it scans every object and
		/// keeps the maximum. With no objects the stored value is 0.
		/// </summary>
		public void InitConflictLastCheckedUsnCreated()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();
			Criteria criteria = new Criteria().AddTypes(new[] { "adm-AzureSyncedUser", "adm-AzureSyncedGroup" });
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.Criteria(criteria)
				.PropertiesToLoad("uSNCreated")
				.Sort(new AdmSortOption("uSNCreated", AdmSortDirection.Descending))
				.SizeLimit(1) // Unavailable when using paging - throws exception
				.Build();
			long maxUsnCreated = 0;

			try
			{
				foreach (AdmSearchResult result in searcher)
				{
					maxUsnCreated = result.GetValue<long>("uSNCreated");
					break;
				}
			}
			catch (DirectoryComException e) when (e.ErrorCode == ComHresult.FromWin32(errorDsUnavailableCritExtension))
			{
				searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
					.Criteria(criteria)
					.PropertiesToLoad("uSNCreated")
					.Build();

				foreach (AdmSearchResult result in searcher)
				{
					long usnCreated = result.GetValue<long>("uSNCreated");
					maxUsnCreated = Math.Max(maxUsnCreated, usnCreated);
				}
			}

			AzureADDomainInfoLocalStore.SetConflictLastCheckedUsnCreated(ManagedDomain.Name, maxUsnCreated);
		}

		/// <summary>
		/// Keeps one object per adm-ObjectID among recently created ones. The first pass reads
		/// synced users and groups created after the stored watermark, resolving duplicates among
		/// them as they appear. The second pass reads older objects with any of those ids and
		/// resolves each against the object kept so far. The watermark then moves to the highest
		/// uSNCreated from the first pass. Example: watermark 100, new objects at 150 and 160 with
		/// id G, and an old one at 90 with id G leave one of the three and set the watermark to
		/// 160.
		/// </summary>
		public void EnsureNewlyCreatedObjectsHasNoConflicts()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return;
			}

			long conflictLastCheckedUsnCreated = AzureADDomainInfoLocalStore.GetConflictLastCheckedUsnCreated(ManagedDomain.Name);
			SimpleCriteriaItem usnCreatedFilter = new SimpleCriteriaItem
			{
				Property = "uSNCreated",
				Operator = "gt",
				Values = { conflictLastCheckedUsnCreated }
			};
			Criteria criteria = new Criteria()
				.AddType("adm-AzureSyncedUser", usnCreatedFilter.Clone())
				.AddType("adm-AzureSyncedGroup", usnCreatedFilter);
			// The loaded attributes are the ones CompareConflictedObjects and
			// GetDefaultContainerFor read while resolving.
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.Criteria(criteria)
				.PropertiesToLoad(
					"adm-ObjectID",
					"objectGuid",
					"objectClass",
					"uSNCreated",
					"msExchRecipientTypeDetails")
				.Build();
			Dictionary<Guid, IAdmObject> objectsToCheck = new Dictionary<Guid, IAdmObject>();
			long maxUsnCreated = 0;

			foreach (AdmSearchResult result in searcher)
			{
				long usnCreated = result.GetValue<long>("uSNCreated");

				if (usnCreated > maxUsnCreated)
				{
					maxUsnCreated = usnCreated;
				}

				Guid? objectId = result.GetGuidValue("adm-ObjectID");

				if (objectId != null)
				{
					IAdmObject obj = AdmObjectBinder.BindToObject(result);

					if (objectsToCheck.TryGetValue(objectId.Value, out IAdmObject conflictedObj))
					{
						objectsToCheck[objectId.Value] = ResolveConflictedObjects(obj, conflictedObj);
					}
					else
					{
						objectsToCheck.Add(objectId.Value, obj);
					}
				}
			}

			// Collisions can happen when changes are applied to a standalone object (if third-party app is able to add adm-AzureSyncedUser)
			// or when object with SID starting with azure domain GUID and with the same object GUID part is added
			if (objectsToCheck.Count > 0)
			{
				CompoundCriteriaItem collisionObjectsFilter = new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And,
					Items =
					{
						new SimpleCriteriaItem
						{
							Property = "uSNCreated",
							Operator = "le",
							Values = { conflictLastCheckedUsnCreated }
						},
						SimpleCriteriaItem.CombineWithOr("adm-ObjectID", objectsToCheck.Keys)
					}
				};
				criteria = new Criteria()
					.AddType("adm-AzureSyncedUser", collisionObjectsFilter.Clone())
					.AddType("adm-AzureSyncedGroup", collisionObjectsFilter);
				searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
					.Criteria(criteria)
					.PropertiesToLoad(
						"adm-ObjectID",
						"objectGuid",
						"objectClass",
						"uSNCreated",
						"msExchRecipientTypeDetails")
					.Build();

				foreach (AdmSearchResult result in searcher)
				{
					Guid? objectId = result.GetGuidValue("adm-ObjectID");

					if (objectId != null)
					{
						IAdmObject obj = AdmObjectBinder.BindToObject(result);

						if (objectsToCheck.TryGetValue(objectId.Value, out IAdmObject conflictedObj))
						{
							objectsToCheck[objectId.Value] = ResolveConflictedObjects(obj, conflictedObj);
						}
						else
						{
							objectsToCheck.Add(objectId.Value, obj);
						}
					}
				}
			}

			// USN can be 0 if there was no objects to check
			if (maxUsnCreated != 0)
			{
				AzureADDomainInfoLocalStore.SetConflictLastCheckedUsnCreated(ManagedDomain.Name, maxUsnCreated);
			}
		}

		/// <summary>
		/// Clears the flag set by UpdatePropertiesOnMoveFromDeletedObjects, which the
		/// restore-waiting filters in GetAzureUsers and GetAzureGroups look for.
		/// </summary>
		public void ResetWaitingForSyncAfterRestore(string azureId)
		{
			IAdmObject[] objs = GetSyncedObjects(new[] { azureId });

			// An empty azureId yields a null entry.
			if (objs[0] == null)
			{
				return;
			}

			objs[0].Put("adm-AzureWaitingForSyncAfterRestore", null);
			objs[0].SetInfo();
		}

		/// <summary>
		/// Converts the DN to internal form and reads adm-AzureId, with the deleted-objects
		/// container not excluded. An unconvertible DN, a missing object and a missing id each go
		/// to ThrowNotAvailableInDomain when throwOnError is set. Without it, the first two return
		/// null and the third returns the value as read.
		/// </summary>
		public string GetAzureId(string objectDN, bool throwOnError)
		{
			string internalDN = DNConvert.ToInternalDN(objectDN);
			if (internalDN == null)
			{
				if (throwOnError)
				{
					AzureADExceptionHelper.ThrowNotAvailableInDomain(objectDN, ManagedDomain);
				}
				return null;
			}
			AdsPath objectPath = new AdsPath(BackendInfo.Instance.Server, internalDN);

			IAdmObject obj = BindToObject(objectPath, false, ["adm-AzureId"]);

			if (obj == null)
			{
				if (throwOnError)
				{
					AzureADExceptionHelper.ThrowNotAvailableInDomain(objectDN, ManagedDomain);
				}
				return null;
			}

			string azureId = ((IADsPropertyList)obj).GetAttributeValue<string>("adm-AzureId", null);

			if (string.IsNullOrEmpty(azureId) && throwOnError)
			{
				AzureADExceptionHelper.ThrowNotAvailableInDomain(objectDN, ManagedDomain);
			}

			return azureId;
		}

		/// <summary>
		/// Single-result search by adm-AzureId under domainDNS. Null when nothing matches or the
		/// match's DN has no external form.
		/// </summary>
		public AdsPath GetObjectPathByAzureId(string id)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(id, "id");

			Criteria criteria = Criteria.Create("adm-AzureId", new[] { id });
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, DomainDnsDN))
				.Criteria(criteria)
				.DoNotLoadProperties()
				.SizeLimit(1)
				.Build();

			foreach (AdmSearchResult result in searcher)
			{
				return CreateExternalPath(result.AdsPath.DN);
			}

			return null;
		}

		/// <summary>
		/// True as soon as one object of any class, not flagged deleted, has the given
		/// onPremisesDomainName.
		/// </summary>
		public bool HasSyncedObjectsFromDomain(string onPremiseDomainName)
		{
			CompoundCriteriaItem where = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					SimpleCriteriaItem.CreateEqual("onPremisesDomainName", onPremiseDomainName),
					SimpleCriteriaItem.CreateNotEqual("adm-AzureIsDeleted", true)
				}
			};

			Criteria criteria = new Criteria().AddType("*", where);
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, DomainDnsDN))
				.Criteria(criteria)
				.DoNotLoadProperties()
				.SizeLimit(1)
				.Build();

			foreach (AdmSearchResult result in searcher)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Maps on-premises GUIDs to Azure ids for non-deleted objects of any class. An empty input
		/// returns an empty map without a search. When several objects share a GUID, the first one
		/// with a non-empty id wins.
		/// </summary>
		public Dictionary<Guid, string> GetSyncedObjectAzureIds(IEnumerable<Guid> onPremiseObjectIds)
		{
			Dictionary<Guid, string> result = new Dictionary<Guid, string>();

			SimpleCriteriaItem onPremiseObjectIdsCriteria = new SimpleCriteriaItem
			{
				Property = "onPremisesObjectGuid",
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};
			foreach (Guid onPremiseObjectId in onPremiseObjectIds)
			{
				onPremiseObjectIdsCriteria.AddValue(onPremiseObjectId);
			}

			if (onPremiseObjectIdsCriteria.Values.Count == 0)
			{
				return result;
			}

			Criteria criteria = new Criteria();
			criteria.AddType("*", new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					onPremiseObjectIdsCriteria,
					SimpleCriteriaItem.CreateNotEqual("adm-AzureIsDeleted", true)
				}
			});
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, DomainDnsDN))
				.Criteria(criteria)
				.PropertiesToLoad("adm-AzureId", "onPremisesObjectGuid")
				.Build();
			foreach (AdmSearchResult objResult in searcher)
			{
				Guid? onPremiseObjectId = objResult.GetGuidValue("onPremisesObjectGuid");
				if (onPremiseObjectId != null)
				{
					string azureId = objResult.GetValue<string>("adm-AzureId");
					if (!string.IsNullOrEmpty(azureId) && !result.ContainsKey(onPremiseObjectId.Value))
					{
						result.Add(onPremiseObjectId.Value, azureId);
					}
				}
			}

			return result;
		}

		public bool HasDomainDnsObj()
		{
			if (GetDomainDnsObj() != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The three lookups differ only in their criteria; all go through
		/// GetSyncedObject(Criteria), which may delete duplicate matches.
		/// </summary>
		internal IAdmObject GetSyncedObject(Guid objectGuid)
		{
			Criteria criteria = new Criteria();
			criteria.AddType("*",
				new SimpleCriteriaItem
				{
					Property = "adm-ObjectID",
					Operator = "eq",
					Values = { objectGuid.ToByteArray() }
				});

			return GetSyncedObject(criteria);
		}

		internal IAdmObject GetSyncedObject(Sid objectSid)
		{
			Criteria criteria = new Criteria();
			criteria.AddType("*",
				new SimpleCriteriaItem
				{
					Property = "adm-ObjectSid",
					Operator = "eq",
					Values = { objectSid.GetBinaryForm() }
				});

			return GetSyncedObject(criteria);
		}

		internal IAdmObject GetSyncedObjectForOnPremiseObject(Guid onPremiseObjectGuid)
		{
			Criteria criteria = new Criteria();
			criteria.AddType("*",
				new SimpleCriteriaItem
				{
					Property = "onPremisesObjectGuid",
					Operator = "eq",
					Values = { onPremiseObjectGuid }
				});

			return GetSyncedObject(criteria);
		}

		/// <summary>
		/// Creates backend users for input entries that have no object yet. Missing entries are
		/// grouped by AzureADRdnValue, so a repeated user creates one object, and recipient types
		/// are fetched in one call aligned with obsoleteObjIds. A context parent path receives all
		/// new users. Otherwise room and equipment mailboxes go to Resources and all other users to
		/// Users, each container bound once. On success every input index of that user points at
		/// the new object; on failure each index gets its own failure entry.
		/// </summary>
		private void EnsureAllBackendUsersCreated(SaveDirectoryObjectsInfo<User> operationInfo)
		{
			Dictionary<AzureADRdnValue, List<int>> obsoleteObjMap = GetNotCreatedObjectMap(operationInfo.AzureADObjects, operationInfo.BackendSyncedObjects);

			if (obsoleteObjMap.Count == 0)
			{
				return;
			}

			AzureADRdnValue[] obsoleteObjIds = obsoleteObjMap.Keys.ToArray();
			ExchangeRecipientType[] recipientTypes = ((SaveAzureADUserContext)operationInfo.Context).GetRecipientTypes(
				Array.ConvertAll(obsoleteObjIds, item => item.ObjectId));

			IADsContainer parent = null;
			if (operationInfo.Context.ParentPath != null)
			{
				var path = DNConvert.ToInternalAdsPath(operationInfo.Context.ParentPath);
				parent = (IADsContainer)BindToObject(path, true);
			}

			IADsContainer usersContainer = null;
			IADsContainer resourcesContainer = null;

			for (int i = 0; i < obsoleteObjIds.Length; i++)
			{
				AzureADRdnValue objId = obsoleteObjIds[i];
				string objectRdn = CreateSyncedObjectRdn(objId);
				ExchangeRecipientType? type = recipientTypes?[i];

				IAdmObject createdObj;
				if (parent != null)
				{
					createdObj = (IAdmObject)parent.Create("adm-AzureSyncedUser", objectRdn);
				}
				else
				{
					// A null array from the context leaves type null, which matches no case and
					// falls to the default branch, so the user goes to Users.
					switch (type)
					{
						case ExchangeRecipientType.None:
						case ExchangeRecipientType.UserMailbox:
						case ExchangeRecipientType.SharedMailbox:
						case ExchangeRecipientType.MailUser:
							if (usersContainer == null)
							{
								usersContainer = (IADsContainer)GetWellKnownContainer(AzureADDomainWkContainers.UsersId);
							}
							createdObj = (IAdmObject)usersContainer.Create("adm-AzureSyncedUser", objectRdn);
							break;
						case ExchangeRecipientType.RoomMailbox:
						case ExchangeRecipientType.EquipmentMailbox:
							if (resourcesContainer == null)
							{
								resourcesContainer = (IADsContainer)GetWellKnownContainer(AzureADDomainWkContainers.ResourcesId);
							}
							createdObj = (IAdmObject)resourcesContainer.Create("adm-AzureSyncedUser", objectRdn);
							break;
						default:
							if (usersContainer == null)
							{
								usersContainer = (IADsContainer)GetWellKnownContainer(AzureADDomainWkContainers.UsersId);
							}
							createdObj = (IAdmObject)usersContainer.Create("adm-AzureSyncedUser", objectRdn);
							break;
					}
				}

				// Set recipient type before committing user. Otherwise Exchange server can move user in correct container before setting recipient type.
				long recipientTypeDetails = ToRecipientTypeDetails(type);
				if (recipientTypeDetails != 0)
				{
					createdObj.Put("msExchRecipientTypeDetails", recipientTypeDetails);
				}
				// Required attributes are set here, with adm-ObjectID and adm-ObjectSid derived
				// from the Azure id, before the first commit.
				SetObjectBaseProperties(objId, createdObj, true, "adm-AzureSyncedUser");
				try
				{
					CommitChangesWithRetry(createdObj);
					foreach (int objIndex in obsoleteObjMap[objId])
					{
						operationInfo.BackendSyncedObjects[objIndex] = createdObj;
					}
					operationInfo.Result.CreatedObjectIds.Add(objId.ObjectId);
				}
				catch (Exception ex)
				{
					foreach (int objIndex in obsoleteObjMap[objId])
					{
						string msg = string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorCreateObjTemplate,
							ObjectNameHelper.GetObjectNameForErrorMessage(createdObj));

						SaveDirectoryObjectFailure failure = new SaveDirectoryObjectFailure(operationInfo.AzureADObjects[objIndex], ex, msg);
						AddFailure(failure, operationInfo.Context);
					}
				}
			}
		}

		/// <summary>
		/// Counterpart for groups: every missing object goes into the given container, with no
		/// recipient-type handling.
		/// </summary>
		private void EnsureAllBackendObjectsCreated<T>(SaveDirectoryObjectsInfo<T> operationInfo,
			string objectType, IADsContainer container) where T : DirectoryObject
		{
			Dictionary<AzureADRdnValue, List<int>> obsoleteObjMap = GetNotCreatedObjectMap(operationInfo.AzureADObjects, operationInfo.BackendSyncedObjects);

			foreach (KeyValuePair<AzureADRdnValue, List<int>> obsoleteObj in obsoleteObjMap)
			{
				string objectRdn = CreateSyncedObjectRdn(obsoleteObj.Key);
				IAdmObject createdObj = (IAdmObject)container.Create(objectType, objectRdn);
				SetObjectBaseProperties(obsoleteObj.Key, createdObj, true, objectType);
				try
				{
					CommitChangesWithRetry(createdObj);
					foreach (int objIndex in obsoleteObj.Value)
					{
						operationInfo.BackendSyncedObjects[objIndex] = createdObj;
					}
					operationInfo.Result.CreatedObjectIds.Add(obsoleteObj.Key.ObjectId);
				}
				catch (Exception ex)
				{
					foreach (int objIndex in obsoleteObj.Value)
					{
						string msg = string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorCreateObjTemplate,
							ObjectNameHelper.GetObjectNameForErrorMessage(createdObj));
						SaveDirectoryObjectFailure failure = new SaveDirectoryObjectFailure(operationInfo.AzureADObjects[objIndex], ex, msg);
						AddFailure(failure, operationInfo.Context);
					}
				}
			}
		}

		/// <summary>
		/// Walks the Azure objects in step with their looked-up backend objects. A missing backend
		/// object is created directly in the deleted-objects container, unless creation is skipped
		/// or the deletion is permanent. A live one is first moved there, and a failed move skips
		/// it. The object is then flagged deleted. Permanent deletion also clears on-premises sync;
		/// soft deletion copies the deleted-state properties. Each path ends in one
		/// CommitChangesSafe.
		/// </summary>
		private void SaveDeletedObjects<T>(IList<T> azureObjects, bool deletedPermanently, SaveAzureADObjectContext context,
				AzureADPropertyBinder<T> propertyBinder, string objectType) where T : DirectoryObject
		{
			IAdmObject[] backendSyncedObjects = GetSyncedObjects(azureObjects);

			for (int i = 0; i < azureObjects.Count; i++)
			{
				T azureObj = azureObjects[i];
				IAdmObject backendObj = backendSyncedObjects[i];

				if (backendObj == null)
				{
					if (!context.SkipNotExistentObjects && !deletedPermanently)
					{
						CreateDeletedObject(azureObj, objectType, propertyBinder, context);
					}
					continue;
				}

				bool movedToDeleted = false;

				if (!IsUnderDeletedObjectsContainer(backendObj))
				{
					movedToDeleted = MoveToDeletedObjects(azureObj, backendObj, context);

					// Skip operation if failed to move object
					if (!movedToDeleted)
					{
						continue;
					}
				}

				backendObj.Put("adm-AzureIsDeleted", true);

				if (deletedPermanently)
				{
					backendObj.Put("adm-AzureIsDeletedPermanently", true);
					backendObj.Put("onPremisesSyncEnabled", null);
					if (AdsiHelper.DoesAttributeExist(backendObj, "onPremisesObjectGuid"))
					{
						backendObj.Put("onPremisesObjectGuid", Guid.Empty.ToByteArray());
					}
					if (movedToDeleted)
					{
						backendObj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
					}
					CommitChangesSafe(backendObj, azureObj, context);
				}
				else
				{
					if (context.InitialSync)
					{
						AzureADRdnValue rdnValue = AzureADRdnValue.Create(azureObj);
						if (rdnValue == null)
						{
							continue;
						}
						SetObjectBaseProperties(rdnValue, backendObj, false, objectType);
						propertyBinder.CopyToDeletedBackendObject(azureObj, backendObj, true);
					}
					else
					{
						propertyBinder.CopyToDeletedBackendObject(azureObj, backendObj, false);
					}

					// whenChanged comes from the Azure deletion time, or now, but is set only
					// after a move or when the object has none, so a repeated soft delete keeps
					// the earlier value.
					if (movedToDeleted || AdsiHelper.DoesAttributeExist(backendObj, "adm-AzureWhenChanged") == false)
					{
						if (azureObj.DeletedDateTime != null)
						{
							backendObj.Put("adm-AzureWhenChanged", azureObj.DeletedDateTime.Value.UtcDateTime);
						}
						else
						{
							backendObj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
						}
					}

					CommitChangesSafe(backendObj, azureObj, context);
				}
			}
		}

		/// <summary>
		/// Creates a backend object straight in the deleted-objects container for an Azure object
		/// that has none. Objects for which AzureADRdnValue.Create gives null are skipped, and a
		/// failed commit is reported to the context rather than thrown.
		/// </summary>
		private void CreateDeletedObject<T>(T azureADObj, string objectType,
			AzureADPropertyBinder<T> propertyBinder, SaveAzureADObjectContext context) where T : DirectoryObject
		{
			AzureADRdnValue rdnValue = AzureADRdnValue.Create(azureADObj);
			if (rdnValue == null)
			{
				return;
			}

			string objectRdn = CreateSyncedObjectRdn(rdnValue);
			IAdmObject createdObj = (IAdmObject)((IADsContainer)GetDeletedObjectContainer()).Create(objectType, objectRdn);

			SetObjectBaseProperties(rdnValue, createdObj, true, objectType);
			createdObj.Put("adm-AzureIsDeleted", true);
			if (azureADObj.DeletedDateTime != null)
			{
				createdObj.Put("adm-AzureWhenChanged", azureADObj.DeletedDateTime.Value.UtcDateTime);
			}
			else
			{
				createdObj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
			}
			propertyBinder.CopyToDeletedBackendObject(azureADObj, createdObj, true);
			CommitChangesSafe(createdObj, azureADObj, context);
		}

		/// <summary>
		/// lastKnownParent is committed before the move, so GetRestoreToContainer can later send
		/// the object back to its old parent. A failed commit or a failed move is reported through
		/// AddFailure and returns false.
		/// </summary>
		private bool MoveToDeletedObjects(DirectoryObject azureADObj, IAdmObject backendObj, SaveAzureADObjectContext context)
		{
			string oldParentDN = backendObj.ObjectInfo.DN.Parent.ToString();
			backendObj.Put("lastKnownParent", oldParentDN);

			if (!CommitChangesSafe(backendObj, azureADObj, context))
			{
				// Failure was reported by CommitChangesSafe by context
				return false;
			}

			IADsContainer deletedContainer = (IADsContainer)GetDeletedObjectContainer();

			try
			{
				deletedContainer.MoveHere(backendObj.ADsPath, null);
			}
			catch (Exception ex)
			{
				string msg = string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorMoveObjTemplate,
					ObjectNameHelper.GetObjectNameForErrorMessage(backendObj),
					ObjectNameHelper.GetObjectNameForErrorMessage((IADs)deletedContainer));
				AddFailure(new SaveDirectoryObjectFailure(azureADObj, ex, msg), context);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Turns any commit exception into an update failure on the context and returns whether the
		/// commit succeeded.
		/// </summary>
		private bool CommitChangesSafe(IAdmObject backendObj, DirectoryObject azureADObj, SaveAzureADObjectContext context)
		{
			try
			{
				CommitChangesWithRetry(backendObj);
				return true;
			}
			catch (Exception exception)
			{
				AddFailure(CreateUpdateObjectFailure(backendObj, azureADObj, exception), context);
				return false;
			}
		}

		/// <summary>
		/// Up to five SetInfo attempts, retrying only on errorDsBusy, with waits of 100, 200, 300
		/// and 400 ms between them. The fifth busy error is rethrown, and any other error
		/// propagates at once.
		/// </summary>
		private static void CommitChangesWithRetry(IAdmObject obj)
		{
			for (int retryNo = 0; retryNo < 5; retryNo++)
			{
				try
				{
					obj.SetInfo();
					break;
				}
				catch (COMException e) when (e.HResult == ComHresult.FromWin32(errorDsBusy))
				{
					if (retryNo == 4)
					{
						throw;
					}

					System.Threading.Thread.Sleep((retryNo + 1) * 100);
				}
			}
		}

		private static SaveDirectoryObjectFailure CreateUpdateObjectFailure(IAdmObject backendObj, DirectoryObject azureADObj, Exception exception)
		{
			string msg = string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorUpdateObjTemplate,
				ObjectNameHelper.GetObjectNameForErrorMessage(backendObj));
			SaveDirectoryObjectFailure failure = new SaveDirectoryObjectFailure(azureADObj, exception, msg);

			return failure;
		}

		/// <summary>
		/// When the failure has no display name, reads displayName from the backend store by the
		/// object's id before passing the failure to the context. Objects that are neither users
		/// nor groups are passed on as they are.
		/// </summary>
		private void AddFailure(SaveDirectoryObjectFailure failure, SaveAzureADObjectContext context)
		{
			if (string.IsNullOrEmpty(failure.GetObjectDisplayName()))
			{
				if (failure.Object is User user)
				{
					User azureUser = GetAzureUser(user.Id, x => x.DisplayName);

					if (azureUser != null)
					{
						failure.SetObjectDisplayName(azureUser.DisplayName);
					}
				}
				else if (failure.Object is Group group)
				{
					Group azureGroup = GetAzureGroup(group.Id, x => x.DisplayName);

					if (azureGroup != null)
					{
						failure.SetObjectDisplayName(azureGroup.DisplayName);
					}
				}
			}

			context.AddFailure(failure);
		}

		/// <summary>
		/// Maps each AzureADRdnValue of an input object that has an id but no backend object to all
		/// of its input indexes, so duplicates in the input share one creation. Objects for which
		/// AzureADRdnValue.Create gives null are left out. Example: inputs [u1, u2, u1] with only
		/// u2 found give {u1: [0, 2]}.
		/// </summary>
		private static Dictionary<AzureADRdnValue, List<int>> GetNotCreatedObjectMap<T>(
			IList<T> azureADObjects, IAdmObject[] backendObjects) where T : DirectoryObject
		{
			Dictionary<AzureADRdnValue, List<int>> obsoleteObjectsMap = new Dictionary<AzureADRdnValue, List<int>>();

			for (int i = 0; i < azureADObjects.Count; i++)
			{
				DirectoryObject azureADObj = azureADObjects[i];

				if (string.IsNullOrEmpty(azureADObj.Id) || backendObjects[i] != null)
				{
					continue;
				}

				AzureADRdnValue objId = AzureADRdnValue.Create(azureADObj);

				if (objId == null)
				{
					continue;
				}

				if (!obsoleteObjectsMap.TryGetValue(objId, out List<int> objIndexes))
				{
					objIndexes = new List<int>();
					obsoleteObjectsMap.Add(objId, objIndexes);
				}

				objIndexes.Add(i);
			}

			return obsoleteObjectsMap;
		}

		/// <summary>
		/// Applies Azure changes to existing backend objects. First every referenced Azure id is
		/// resolved to its synced object's objectGuid, or null when it isn't synced. Then, for each
		/// object in turn: restore from the deleted-objects container when the Azure object is
		/// being restored, set whenChanged, refresh base properties on initial sync, copy changed
		/// properties and commit, and only then save relationships. A failing step is recorded and
		/// processing moves on to the next object; cancellation throws before each object.
		/// </summary>
		private void SaveDirectoryObjects<T>(SaveDirectoryObjectsInfo<T> operationInfo) where T : DirectoryObject
		{
			Dictionary<string, Guid?> referencedObjMap = new Dictionary<string, Guid?>(StringComparer.OrdinalIgnoreCase);

			foreach (T azureObj in operationInfo.AzureADObjects)
			{
				operationInfo.PropertyBinder.AddReferencedObjectIds(azureObj, referencedObjMap);
			}

			if (referencedObjMap.Count != 0)
			{
				string[] referencedAzureIds = referencedObjMap.Keys.ToArray();
				IAdmObject[] referencedSyncedObjs = GetSyncedObjects(referencedAzureIds);

				for (int i = 0; i < referencedAzureIds.Length; i++)
				{
					referencedObjMap[referencedAzureIds[i]] = referencedSyncedObjs[i]?.ObjectInfo.ObjectGuid;
				}
			}

			for (int i = 0; i < operationInfo.AzureADObjects.Count; i++)
			{
				operationInfo.Context.CancellationToken.ThrowIfCancellationRequested();

				T azureObj = operationInfo.AzureADObjects[i];
				IAdmObject backendObj = operationInfo.BackendSyncedObjects[i];

				if (string.IsNullOrEmpty(azureObj.Id) || backendObj == null)
				{
					continue;
				}

				// Evaluated at most once, before any restore move. After a restore it still reads
				// true, so the whenChanged step below is skipped for that object, and
				// UpdatePropertiesOnMoveFromDeletedObjects clears whenChanged only when the
				// context supplies no value.
				Lazy<bool> isUnderDeletedObjectsContainer = new Lazy<bool>(() => IsUnderDeletedObjectsContainer(backendObj));

				if (!operationInfo.Context.SkipNotExistentObjects && isUnderDeletedObjectsContainer.Value
					&& azureObj.IsObjectBeingRestored(operationInfo.Context.SelectValue))
				{
					IADsContainer container = (IADsContainer)GetRestoreToContainer(backendObj, operationInfo.Context);

					// The restore flags are committed before the move; if the move then fails, the
					// failure is recorded and the object stays where it is.
					UpdatePropertiesOnMoveFromDeletedObjects(backendObj, updateWhenChanged: !operationInfo.Context.WhenChangedToSet.HasValue);

					if (!CommitChangesSafe(backendObj, azureObj, operationInfo.Context))
					{
						continue;
					}

					try
					{
						container.MoveHere(backendObj.ADsPath, null);
					}
					catch (Exception ex)
					{
						string msg = string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorMoveObjTemplate,
							ObjectNameHelper.GetObjectNameForErrorMessage(backendObj),
							ObjectNameHelper.GetObjectNameForErrorMessage((IADs)container));
						AddFailure(new SaveDirectoryObjectFailure(azureObj, ex, msg), operationInfo.Context);

						continue;
					}

					operationInfo.Result.RestoredObjectIds.Add(azureObj.Id);
				}

				// Unlike other properties, whenChanged on backend object should be set immediately after an operation
				if (operationInfo.Context.WhenChangedToSet != null && !isUnderDeletedObjectsContainer.Value)
				{
					backendObj.Put("adm-AzureWhenChanged", operationInfo.Context.WhenChangedToSet.Value);
				}

				if (operationInfo.Context.InitialSync)
				{
					AzureADRdnValue rdnValue = AzureADRdnValue.Create(azureObj);
					if (rdnValue == null)
					{
						continue;
					}
					string objectType = AdsiHelper.GetObjectClassName(backendObj);
					SetObjectBaseProperties(rdnValue, backendObj, false, objectType);
				}

				// Copy, commit and relationship saving run only when the Azure object reports
				// changed properties for the context's select value.
				IDictionary<string, IList<string>> changedProperties = GetPropertiesBeingChanged(azureObj, operationInfo.Context);
				if (changedProperties.Count != 0)
				{
					try
					{
						operationInfo.PropertyBinder.CopyToBackendObject(azureObj, changedProperties, backendObj);
					}
					catch (Exception ex)
					{
						AddFailure(CreateUpdateObjectFailure(backendObj, azureObj, ex), operationInfo.Context);
						continue;
					}

					if (!CommitChangesSafe(backendObj, azureObj, operationInfo.Context))
					{
						continue;
					}

					// Save relationships should be executed after base object modification
					try
					{
						operationInfo.PropertyBinder.SaveRelationships(azureObj, backendObj, referencedObjMap);
					}
					catch (Exception ex)
					{
						AddFailure(CreateUpdateObjectFailure(backendObj, azureObj, ex), operationInfo.Context);
					}
				}
			}
		}

		/// <summary>
		/// Stages the deleted-state attributes; the caller commits.
		/// </summary>
		private static void UpdatePropertiesOnMoveToDeletedObjects(IAdmObject obj, string lastKnownContainer)
		{
			obj.Put("lastKnownParent", lastKnownContainer);
			obj.Put("adm-AzureIsDeleted", true);
			obj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
		}

		/// <summary>
		/// Null when the internal DN has no external form; otherwise the server part of the path
		/// comes from the object's domain as AdsiHelper resolves it.
		/// </summary>
		private AdsPath CreateExternalPath(string internalDN)
		{
			string dn = DNConvert.FromInternalDN(internalDN);
			if (string.IsNullOrEmpty(dn))
			{
				return null;
			}
			return new AdsPath(AdsiHelper.GetObjectDomain(new DN(dn)), dn);
		}

		/// <summary>
		/// Reverses the deleted-state attributes. OUs don't get the restore-waiting flag, and
		/// whenChanged is cleared only when requested; the caller commits.
		/// </summary>
		private static void UpdatePropertiesOnMoveFromDeletedObjects(IAdmObject obj, bool updateWhenChanged)
		{
			obj.Put("lastKnownParent", null);
			obj.Put("adm-AzureRestoreTo", null);
			obj.Put("adm-AzureIsDeleted", null);
			if (!((IADs)obj).Class.Equals("adm-AzureOrganizationalUnit", StringComparison.OrdinalIgnoreCase))
			{
				// Enables auto-sync of restored objects (no need to sync explicitly). OUs should be synced explicitly to avoid races between the main thread and modify thread
				obj.Put("adm-AzureWaitingForSyncAfterRestore", true);
			}
			if (updateWhenChanged)
			{
				obj.Put("adm-AzureWhenChanged", null);
			}
		}

		private static IDictionary<string, IList<string>> GetPropertiesBeingChanged<T>(T azureADObj, SaveAzureADObjectContext context) where T : DirectoryObject
		{
			return azureADObj.GetChangedPropertyNames(context.SelectValue);
		}

		/// <summary>
		/// Picks the restore target in this order: adm-AzureRestoreTo, then lastKnownParent, each
		/// only if it binds outside the deleted-objects container; then the class default. A user
		/// with no recipient type first gets one from a user context, persisted at once, so room
		/// and equipment mailboxes return to Resources. Unknown classes go to domainDNS.
		/// </summary>
		private IAdmObject GetRestoreToContainer(IAdmObject backendObj, SaveAzureADObjectContext context)
		{
			string restoreToDN = AdsiHelper.GetAttributeValue<string>(backendObj, "adm-AzureRestoreTo", null, false);

			if (restoreToDN != null)
			{
				IAdmObject obj = BindToObject(new AdsPath(BackendInfo.Instance.Server, restoreToDN), true);

				if (obj != null)
				{
					return obj;
				}
			}

			string lastKnownParentDN = AdsiHelper.GetAttributeValue<string>(backendObj, "lastKnownParent", null, false);

			if (!string.IsNullOrEmpty(lastKnownParentDN))
			{
				IAdmObject obj = BindToObject(new AdsPath(BackendInfo.Instance.Server, lastKnownParentDN), true);

				if (obj != null)
				{
					return obj;
				}
			}

			string className = AdsiHelper.GetObjectClassName(backendObj);

			if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-AzureSyncedGroup"))
			{
				return GetWellKnownContainer(AzureADDomainWkContainers.GroupsId);
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-AzureSyncedUser"))
			{
				long recipientTypeDetails = AdsiHelper.GetLargeIntegerValue(backendObj, "msExchRecipientTypeDetails");

				// Synced object doesn't have corresponding recipient type defined. We should try to define it.
				if (recipientTypeDetails == 0)
				{
					if (context is SaveAzureADUserContext azureUserContext)
					{
						string azureId = AdsiHelper.GetAttributeValue(backendObj, "adm-AzureId", string.Empty, false);
						ExchangeRecipientType? recipientType = azureUserContext.GetRecipientTypes(new[] { azureId })?[0];
						recipientTypeDetails = ToRecipientTypeDetails(recipientType);

						if (recipientTypeDetails != 0)
						{
							backendObj.Put("msExchRecipientTypeDetails", new AdsLargeInteger(recipientTypeDetails));
							backendObj.SetInfo();
						}
					}
				}

				if (recipientTypeDetails == ToRecipientTypeDetails(ExchangeRecipientType.RoomMailbox) ||
					recipientTypeDetails == ToRecipientTypeDetails(ExchangeRecipientType.EquipmentMailbox))
				{
					return GetWellKnownContainer(AzureADDomainWkContainers.ResourcesId);
				}

				return GetWellKnownContainer(AzureADDomainWkContainers.UsersId);
			}

			// Unknown object type
			return GetDomainDnsObj();
		}

		/// <summary>
		/// Projects the objects to their ids, keeping their positions, for the id-based overload.
		/// </summary>
		private IAdmObject[] GetSyncedObjects<T>(IList<T> azureADObjects) where T : DirectoryObject
		{
			List<string> azureADObjectIds = new List<string>(azureADObjects.Count);

			foreach (T azureADObj in azureADObjects)
			{
				azureADObjectIds.Add(azureADObj.Id);
			}

			return GetSyncedObjects(azureADObjectIds);
		}

		/// <summary>
		/// Returns an array parallel to azureADIds. Empty input gives an empty array, and all-empty
		/// ids give an array of nulls as long as the input. A missing domainDNS gives an empty
		/// array, shorter than the input. Matching is case-insensitive, and the first search hit
		/// for each id wins. Example: [A, empty, a] gives [obj, null, obj], with the same object
		/// twice.
		/// </summary>
		private IAdmObject[] GetSyncedObjects(IList<string> azureADIds, string[] propertiesToLoad = null)
		{
			if (azureADIds.IsNullOrEmpty())
			{
				return Array.Empty<IAdmObject>();
			}

			string[] validAzureADIds = azureADIds.Where(id => !string.IsNullOrEmpty(id)).ToArray();

			if (validAzureADIds.Length == 0)
			{
				return new IAdmObject[azureADIds.Count];
			}

			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return Array.Empty<IAdmObject>();
			}

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad(propertiesToLoad)
				.AddPropertiesToLoad("objectClass", "objectGuid", "adm-AzureId")
				.Criteria(Criteria.Create("adm-AzureId", validAzureADIds))
				.Build();
			Dictionary<string, IAdmObject> objsMap = new Dictionary<string, IAdmObject>(validAzureADIds.Length, StringComparer.OrdinalIgnoreCase);
			IAdmObject[] result = new IAdmObject[azureADIds.Count];

			foreach (AdmSearchResult searchResult in searcher)
			{
				string objId = searchResult.GetValue<string>("adm-AzureId");
				if (!string.IsNullOrEmpty(objId) && !objsMap.ContainsKey(objId))
				{
					objsMap.Add(objId, AdmObjectBinder.BindToObject(searchResult));
				}
			}

			for (int i = 0; i < azureADIds.Count; i++)
			{
				string objId = azureADIds[i];
				if (!string.IsNullOrEmpty(objId) && objsMap.TryGetValue(objId, out IAdmObject obj))
				{
					result[i] = obj;
				}
			}

			return result;
		}

		private IAdmObject GetSyncedObject(string azureId, string[] propertiesToLoad = null)
		{
			// An empty azureId gives a null entry; with no domainDNS object the array is empty
			// and index 0 throws.
			return GetSyncedObjects(new[] { azureId }, propertiesToLoad)[0];
		}

		/// <summary>
		/// Returns the only match, or null when there is none. With several matches it keeps the
		/// preferred one and deletes the others through ResolveConflictedObjects, so this lookup
		/// can remove objects.
		/// </summary>
		private IAdmObject GetSyncedObject(Criteria criteria)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return null;
			}

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad(
					"objectClass",
					"objectGuid",
					"adm-ObjectID",
					"uSNCreated",
					"msExchRecipientTypeDetails")
				.Criteria(criteria)
				.Build();
			List<IAdmObject> conflictedObjects = new List<IAdmObject>(2);

			foreach (AdmSearchResult searchResult in searcher)
			{
				conflictedObjects.Add(AdmObjectBinder.BindToObject(searchResult));
			}

			if (conflictedObjects.Count == 0)
			{
				return null;
			}
			else if (conflictedObjects.Count > 1)
			{
				return ResolveConflictedObjects(conflictedObjects.ToArray());
			}
			else
			{
				return conflictedObjects[0];
			}
		}

		/// <summary>
		/// Sorts in place with CompareConflictedObjects, deletes every object after the first
		/// together with its subtree (ignoring ones already gone), and returns the first. Any other
		/// delete error propagates and leaves the later duplicates in place.
		/// </summary>
		private IAdmObject ResolveConflictedObjects(params IAdmObject[] objectsToResolve)
		{
			// Sorting:
			// * Objects without CNF in DN before objects with CNF
			// * Objects in other containers before objects in default containers
			// * Objects with lower USN first
			Array.Sort(objectsToResolve, CompareConflictedObjects);

			for (int i = 1; i < objectsToResolve.Length; i++) // Delete all objects except first one
			{
				try
				{
					((IADsDeleteOps)objectsToResolve[i]).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
				}
				catch (COMException e) when (e.HResult == ComHresult.FromWin32(errorDsNoSuchObject))
				{
					// Object was restored/modified since delete - ignore
				}
			}

			return objectsToResolve[0];
		}

		/// <summary>
		/// Example: an object in a custom OU with uSNCreated 500 sorts before one in the default
		/// Users container with 200, because the container test comes before the USN test.
		/// </summary>
		private int CompareConflictedObjects(IAdmObject x, IAdmObject y)
		{
			// Objects with CNF will be sorted after objects without CNF
			bool xConflict = HasConflictSuffix(x);
			bool yConflict = HasConflictSuffix(y);
			if (xConflict != yConflict)
			{
				return !xConflict ? -1 : 1;
			}

			// Objects in default containers will be sorted after objects moved to other containers
			bool xInDefaultContainer = IsInDefaultContainer(x);
			bool yInDefaultContainer = IsInDefaultContainer(y);
			if (xInDefaultContainer != yInDefaultContainer)
			{
				return !xInDefaultContainer ? -1 : 1;
			}

			// Objects with lower USN are sorted first, because they were created earlier and more likely valid
			long xUsnCreated = AdsiHelper.GetLargeIntegerValue(x, "uSNCreated");
			long yUsnCreated = AdsiHelper.GetLargeIntegerValue(y, "uSNCreated");
			return xUsnCreated.CompareTo(yUsnCreated);
		}

		/// <summary>
		/// Only GUID-form paths are checked; on those, the DN text is searched for the escaped CNF
		/// marker, ignoring case.
		/// </summary>
		private static bool HasConflictSuffix(IAdmObject admObject)
		{
			if (admObject.ObjectInfo.Path.PathType != AdsPathType.Guid)
			{
				return false; // Use only GUID type paths, because suffix can be contained by raw GUID - ignore such objects
			}

			return admObject.ObjectInfo.Path.DN.IndexOf("\\0ACNF:", StringComparison.OrdinalIgnoreCase) >= 0; // Caseability doesn't matter - searcher is case insensitive
		}

		/// <summary>
		/// Compares the object's parent with the class default container from
		/// GetDefaultContainerFor.
		/// </summary>
		private bool IsInDefaultContainer(IAdmObject admObject)
		{
			return GetDefaultContainerFor(admObject).ObjectInfo.DN.Equals(admObject.ObjectInfo.DN.Parent);
		}

		/// <summary>
		/// Groups map to Groups, and any other class is treated as a user: room and equipment
		/// recipient values map to Resources, everything else to Users.
		/// </summary>
		private IAdmObject GetDefaultContainerFor(IAdmObject admObject)
		{
			string className = AdsiHelper.GetObjectClassName(admObject);

			if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-AzureSyncedGroup"))
			{
				return GetWellKnownContainer(AzureADDomainWkContainers.GroupsId);
			}

			long recipientTypeDetails = AdsiHelper.GetLargeIntegerValue(admObject, "msExchRecipientTypeDetails");

			if (recipientTypeDetails == ToRecipientTypeDetails(ExchangeRecipientType.RoomMailbox) ||
				recipientTypeDetails == ToRecipientTypeDetails(ExchangeRecipientType.EquipmentMailbox))
			{
				return GetWellKnownContainer(AzureADDomainWkContainers.ResourcesId);
			}

			return GetWellKnownContainer(AzureADDomainWkContainers.UsersId);
		}

		/// <summary>
		/// The AzureADRdnValue text is escaped by Rdn.EscapeAttributeValue, so special characters
		/// in it stay part of a single cn value.
		/// </summary>
		private static string CreateSyncedObjectRdn(AzureADRdnValue rdnValue)
		{
			return "cn=" + Rdn.EscapeAttributeValue(rdnValue.ToString());
		}

		/// <summary>
		/// The object GUID is derived from the Azure id, and the SID from the domain GUID plus that
		/// object GUID. With setRequiredAttributes false, adm-AzureId and adm-ObjectID keep their
		/// values but the SID is rewritten.
		/// </summary>
		private void SetObjectBaseProperties(AzureADRdnValue rdnValue, IAdmObject syncedObj, bool setRequiredAttributes, string objectType)
		{
			Guid objectGuid = AzureADUtils.ToObjectGuid(rdnValue.ObjectId);

			if (setRequiredAttributes)
			{
				syncedObj.Put("adm-AzureId", rdnValue.ObjectId);
				syncedObj.Put("adm-ObjectID", objectGuid.ToByteArray());
			}
			syncedObj.Put("adm-ObjectSid", AzureADUtils.ToObjectSidBinary(managedDomain.Guid, objectGuid));
			if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "adm-AzureSyncedUser"))
			{
				// Corresponds to maximum ticks of 100-nanosecond intervals that have elapsed since 12:00:00 midnight, January 1, 1601 A.D. (C.E.) Coordinated Universal Time (UTC)
				// or in other words, never expires
				syncedObj.Put("accountExpires", long.MaxValue);
			}
		}

		/// <summary>
		/// The container is committed before its DN is appended to the parent's
		/// otherWellKnownObjects, which GetWellKnownContainer, LoadDefaultLocations and
		/// GetSettingsHash read. The container is also protected from deletion.
		/// </summary>
		private static IAdmObject CreateWellKnownContainer(IAdmObject parent, Guid containerId, string containerRdn)
		{
			IAdmObject container = (IAdmObject)((IADsContainer)parent).Create("adm-AzureOrganizationalUnit", containerRdn);
			container.Put("adm-ProtectedFromDeletion", true);
			SetNewObjectDefaultProperties(container);
			container.SetInfo();

			// Entries in otherWellKnownObjects are DNWithBinary entries with a value of a container's GUID.
			AdsDNWithBinary entry = new AdsDNWithBinary(container.ObjectInfo.DN.ToString(), containerId);
			parent.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "otherWellKnownObjects", new object[] { entry });
			parent.SetInfoEx(new[] { "otherWellKnownObjects" });

			return container;
		}

		/// <summary>
		/// adm-ObjectID here is a fresh random GUID, unlike synced objects, whose id is derived
		/// from the Azure id.
		/// </summary>
		private static void SetNewObjectDefaultProperties(IADs obj)
		{
			obj.Put("adm-ObjectID", Guid.NewGuid().ToByteArray());
			obj.Put("adm-AzureWhenCreated", DateTime.UtcNow);
			obj.Put("adm-AzureWhenChanged", DateTime.UtcNow);
		}

		/// <summary>
		/// Uses the first label of the domain name as a dc RDN. Example: example.com gives an Rdn
		/// of type dc with value example. A name without a dot is returned unchanged, as raw text.
		/// </summary>
		private static string BuildDomainDnsRdn(IAdmObject managedDomainObj)
		{
			string domainName = AdmManagedDomainHelper.GetDomainName(managedDomainObj);
			int domainNameSeparator = domainName.IndexOf('.');

			if (domainNameSeparator < 0)
			{
				return domainName;
			}

			return new Rdn("dc", domainName.Substring(0, domainNameSeparator)).ToString();
		}

		/// <summary>
		/// Builds the path from the managed domain path and the RDN fixed in the constructor; a
		/// null result isn't cached, so the next call binds again.
		/// </summary>
		private IAdmObject GetDomainDnsObj()
		{
			if (domainDnsObj == null)
			{
				AdsPath domainDnsPath = managedDomainObj.ObjectInfo.Path.CreateChildPath(domainDnsRdn);

				domainDnsObj = BindToObject(domainDnsPath, false);
			}

			return domainDnsObj;
		}

		/// <summary>
		/// Bound under domainDNS on first success; stays null, and is retried, while domainDNS or
		/// the container is missing.
		/// </summary>
		private IAdmObject GetDeletedObjectContainer()
		{
			if (deletedObjectContainer == null)
			{
				IAdmObject domainDnsObj = GetDomainDnsObj();

				if (domainDnsObj != null)
				{
					AdsPath deletedObjectContPath = domainDnsObj.ObjectInfo.Path.CreateChildPath(deletedObjectsContainerRdn);

					deletedObjectContainer = BindToObject(deletedObjectContPath, false);
				}
			}

			return deletedObjectContainer;
		}

		/// <summary>
		/// The first call for an id binds the WellKnownGuid path built from the id and domainDNS's
		/// DN, then caches the result even when it is null. A null result is answered with
		/// domainDNS, so callers get a container whenever domainDNS exists.
		/// </summary>
		private IAdmObject GetWellKnownContainer(Guid containerId)
		{
			if (wellKnownObjects.TryGetValue(containerId, out IAdmObject container))
			{
				return container ?? GetDomainDnsObj();
			}

			IAdmObject domainDnsObj = GetDomainDnsObj();
			WellKnownGuid wkGuid = new WellKnownGuid(containerId, domainDnsObj.ObjectInfo.DN.ToString());
			AdsPath wkPath = new AdsPath(BackendInfo.Instance.Server, wkGuid.ToString());

			container = BindToObject(wkPath, true);

			wellKnownObjects.Add(containerId, container);

			return container ?? domainDnsObj;
		}

		/// <summary>
		/// Checks only the direct parent, so an object inside an OU that itself sits in the
		/// deleted-objects container reads as not deleted. The DN is parsed from the
		/// constructor-time string on each call.
		/// </summary>
		private bool IsUnderDeletedObjectsContainer(IAdmObject admObj)
		{
			DN deletedObjsCont = new DN(deletedObjectContainerDN);
			return admObj.ObjectInfo.DN.Parent.Equals(deletedObjsCont);
		}

		/// <summary>
		/// Returns null for a missing object, for an object the binder reports as deleted and, when
		/// asked, for a direct child of the deleted-objects container. Other COM errors propagate.
		/// </summary>
		private IAdmObject BindToObject(AdsPath path, bool ignoreFromDeletedContainer, string[] requiredAttrs = null)
		{
			IAdmObject obj;

			// Not synced objects can be bound as well
			try
			{
				obj = AdmObjectBinder.BindToObject(path, null, false, requiredAttrs);

				if (obj.ObjectInfo.IsDeleted)
				{
					return null;
				}
			}
			catch (COMException e) when (e.ErrorCode == ComHresult.FromWin32(errorDsNoSuchObject))
			{
				return null;
			}

			if (ignoreFromDeletedContainer && IsUnderDeletedObjectsContainer(obj))
			{
				return null;
			}

			return obj;
		}

		/// <summary>
		/// Turns the binary part into a hex string and parses that as a GUID; a null binary part
		/// gives null.
		/// </summary>
		private static Guid? GetContainerId(IADsDNWithBinary value)
		{
			byte[] binaryValue = (byte[])value.BinaryValue;
			if (binaryValue == null)
			{
				return null;
			}
			try
			{
				return new Guid(Transform.ToHexString(binaryValue));
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// Collects adm-AzureId of every match under domainDNS as stored; no domainDNS gives an
		/// empty list.
		/// </summary>
		private IList<string> GetAllAzureObjectIds(Criteria criteria)
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return Array.Empty<string>();
			}

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad("adm-AzureId")
				.Criteria(criteria)
				.Build();

			IList<string> result = new List<string>();

			foreach (AdmSearchResult objResult in searcher)
			{
				result.Add(objResult.GetValue<string>("adm-AzureId"));
			}

			return result;
		}

		/// <summary>
		/// Runs two searches. The first loads the requested backend properties plus adm-AzureId,
		/// and lets the binder collect the DNs each result refers to. The second maps each
		/// referenced DN to its target's Azure id. Each first-pass result then becomes a new T with
		/// its own id, filled by the binder using the DN map. Referenced objects without an Azure
		/// id keep whatever value the binder stored for their DN.
		/// </summary>
		private IList<T> GetAzureObjects<T>(
			AzureADPropertyBinder<T> propertyBinder, IReadOnlyList<string> azureProperties, Criteria criteria)
			where T : DirectoryObject, new()
		{
			IAdmObject domainDnsObj = GetDomainDnsObj();

			if (domainDnsObj == null)
			{
				return Array.Empty<T>();
			}

			IList<T> result = new List<T>();
			List<string> backendProperties = propertyBinder.ToBackendProperties(azureProperties).ToList();
			// Always load properties that are required to get references to another objects
			backendProperties.Add("adm-AzureId");

			DirectorySearcher searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
				.AddPropertiesToLoad(backendProperties.ToArray())
				.Criteria(criteria)
				.Build();
			List<AdmSearchResult> backendObjects = new List<AdmSearchResult>();
			Dictionary<string, string> dnsWithReferences = new Dictionary<string, string>(Adaxes.Ldap.DN.StringComparer);

			foreach (AdmSearchResult objResult in searcher)
			{
				backendObjects.Add(objResult);
				propertyBinder.AddReferencedObjectDNs(objResult, dnsWithReferences);
			}

			if (dnsWithReferences.Count != 0)
			{
				Criteria refCriteria = Criteria.CreateForDNs(dnsWithReferences.Keys);
				searcher = DirectorySearcherBuilder.Default(domainDnsObj.ObjectInfo.Path)
					.Criteria(refCriteria)
					.AddPropertiesToLoad("adm-AzureId")
					.Build();

				foreach (AdmSearchResult objResult in searcher)
				{
					string objDN = objResult.AdsPath.DN;
					string azureId = objResult.GetValue<string>("adm-AzureId");
					if (!string.IsNullOrEmpty(azureId))
					{
						dnsWithReferences[objDN] = azureId;
					}
				}
			}

			foreach (AdmSearchResult obj in backendObjects)
			{
				T user = new T { Id = obj.GetPropertyValue<string>("adm-AzureId", null) };

				propertyBinder.CopyToAzureADObject(obj, azureProperties, dnsWithReferences, user);
				result.Add(user);
			}

			return result;
		}

		/// <summary>
		/// Null and unlisted enum members give 0, which callers treat as nothing to write; None
		/// maps to a nonzero value and is written like any other type.
		/// </summary>
		private static long ToRecipientTypeDetails(ExchangeRecipientType? recipientType)
		{
			if (recipientType == null)
			{
				return 0;
			}

			long value = 0;

			switch (recipientType)
			{
				case ExchangeRecipientType.None:
					value = 0x10000;
					break;
				case ExchangeRecipientType.UserMailbox:
					value = 0x1;
					break;
				case ExchangeRecipientType.SharedMailbox:
					value = 0x4;
					break;
				case ExchangeRecipientType.RoomMailbox:
					value = 0x10;
					break;
				case ExchangeRecipientType.EquipmentMailbox:
					value = 0x20;
					break;
				case ExchangeRecipientType.MailUser:
					value = 0x80;
					break;
			}

			return value;
		}

		/// <summary>
		/// Looks the attribute up in the backend schema; an attribute the schema doesn't know
		/// counts as non-DN.
		/// </summary>
		private static bool IsDnSyntax(string propertyName)
		{
			AttributeType attrType = ServerInfoFactory.GetBackendServerInfo().DirectorySchema.TryGetAttributeType(propertyName);

			if (attrType == null)
			{
				return false;
			}

			return attrType.Syntax.Type.IsDNSyntax();
		}

		/// <summary>
		/// Bundle passed between the save steps. AzureADObjects and BackendSyncedObjects are
		/// parallel by index, and the creation steps replace nulls in BackendSyncedObjects in
		/// place. Result collects created and restored ids.
		/// </summary>
		private class SaveDirectoryObjectsInfo<T> where T : DirectoryObject
		{
			public SaveDirectoryObjectsInfo(IList<T> azureADObjects, IAdmObject[] backendSyncedObjects,
				SaveAzureADObjectContext context, AzureADPropertyBinder<T> propertyBinder)
			{
				AzureADObjects = azureADObjects;
				BackendSyncedObjects = backendSyncedObjects;
				Context = context;
				PropertyBinder = propertyBinder;
			}

			public IList<T> AzureADObjects
			{
				get;
			}

			public IAdmObject[] BackendSyncedObjects
			{
				get;
			}

			public SaveAzureADObjectContext Context
			{
				get;
			}

			public AzureADPropertyBinder<T> PropertyBinder
			{
				get;
			}

			public SaveDirectoryObjectResult Result { get; } = new SaveDirectoryObjectResult();
		}

		/// <summary>
		/// One entry of adm-AzureDeltaRequestUrls. The current form is base64 of the resource as a
		/// single byte, a colon, then the URL. The legacy form has the resource name before the
		/// colon instead, and is read but never written.
		/// </summary>
		private class DeltaRequestUrlValue
		{
			private const char separator = ':';

			private readonly AzureADResource resource;
			private readonly bool legacy;
			private readonly string url;

			public DeltaRequestUrlValue(AzureADResource resource, string url) : this(resource, url, false)
			{
			}

			private DeltaRequestUrlValue(AzureADResource resource, string url, bool legacy)
			{
				this.resource = resource;
				this.url = url;
				this.legacy = legacy;
			}

			public AzureADResource Resource => resource;

			public bool Legacy => legacy;

			public string Url => url;

			/// <summary>
			/// Example: a resource whose numeric value is 1 is written as the single byte 01,
			/// base64 AQ==, giving AQ== followed by a colon and the URL.
			/// </summary>
			public override string ToString()
			{
				using MemoryStream stream = new MemoryStream();
				using BinaryWriter writer = new BinaryWriter(stream);

				byte value = (byte)resource;
				writer.Write(value);

				return Convert.ToBase64String(stream.ToArray()) + separator + url;
			}

			/// <summary>
			/// Splits at the first colon; base64 text contains no colon, so colons inside the URL
			/// survive. Parsing fails on empty text, no colon, an empty prefix, or a right side
			/// that doesn't start with http or https. The prefix is tried first as an enum name,
			/// which makes a legacy entry, then as base64 whose first byte is the resource; an
			/// empty decoded buffer fails.
			/// </summary>
			public static bool TryParse(string str, out DeltaRequestUrlValue result)
			{
				if (string.IsNullOrEmpty(str))
				{
					result = default;
					return false;
				}

				int separatorIx = str.IndexOf(separator);

				if (separatorIx < 0)
				{
					result = default;
					return false;
				}

				string separatorLhs = str[..separatorIx];

				if (string.IsNullOrEmpty(separatorLhs))
				{
					result = default;
					return false;
				}

				string valueRhs = str[(separatorIx + 1)..];

				// Check if url have schema - e.g. "http://", otherwise this is a legacy or invalid delta url

				if (string.IsNullOrEmpty(valueRhs) ||
					(!valueRhs.StartsWith(Uri.UriSchemeHttps) && !valueRhs.StartsWith(Uri.UriSchemeHttp)))
				{
					result = default;
					return false;
				}

				// The resource is saved in text form instead of base64 decoded binary in older versions
				if (Enum.TryParse(separatorLhs, out AzureADResource resource))
				{
					result = new DeltaRequestUrlValue(resource, valueRhs, legacy: true);
					return true;
				}

				byte[] bytes;

				try
				{
					bytes = Convert.FromBase64String(separatorLhs);
				}
				catch (FormatException)
				{
					result = default;
					return false;
				}

				using MemoryStream stream = new MemoryStream(bytes);
				using BinaryReader reader = new BinaryReader(stream);

				AzureADResource? resourceType = null;

				try
				{
					resourceType = (AzureADResource)reader.ReadByte();
				}
				catch (EndOfStreamException)
				{
				}

				if (resourceType == null)
				{
					result = default;
					return false;
				}

				result = new DeltaRequestUrlValue(resourceType.Value, valueRhs);

				return true;
			}
		}
	}
}

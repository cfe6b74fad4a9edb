/*
 * Records which service instance owns a shared directory object by keeping ownership data in
 * attributes on that object: the owner's host name and DN, a successor host name, the last access
 * time, the last owner change time and a permanent flag. The constructor adds the auxiliary object
 * class if it is missing and writes that change at once. Property setters only stage values on the
 * target object. SeizeSyncRoot, ReleaseSyncRoot, SetSuccessor and TouchSyncRoot write their own
 * attributes with SetInfoEx, and CommitChanges writes every attribute. Reload reads them back with
 * GetInfoEx. Owner host name and successor are always compared case-insensitively with the current
 * service's host name.
 */
namespace Daldalio.Adaxes.Utils;

using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Backend;

[SuppressMessage("Code Quality", "CA1851:Possible multiple enumerations of 'IEnumerable' collection", Justification = "<Pending>")]
internal class CrossServiceSyncRoot
{
	/// <summary>
	/// Reload and CommitChanges use this set through GetAllAttributes, and the task manager client
	/// adds it to the properties its task search loads.
	/// </summary>
	internal static readonly string[] AllAttributes =
	[
		"adm-SyncRootOwnerDN",
		"adm-SyncRootOwnerDnsHostName",
		"adm-SyncRootSuccessorDnsHostName",
		"adm-SyncRootLastAccessTime",
		"adm-SyncRootLastChangeOwnerTime",
		"adm-SyncRootOwnerPermanent"
	];

	//Date 01.01.2050 defines permanent ownership of a service.
	private static readonly DateTime permanentOwnerLastAccessTime = new(2050, 1, 1);

	private readonly Adsi.IAdmObject targetObject;
	/// <summary>
	/// The single-argument constructor passes AdamInfrastructureQueries.Instance here. Passing
	/// another implementation changes how host names and DNs are resolved.
	/// </summary>
	private readonly IAdamInfrastructureQueries infrastructureQueries;

	public CrossServiceSyncRoot(Adsi.IAdmObject targetObject) : this(targetObject, AdamInfrastructureQueries.Instance)
	{
	}

	public CrossServiceSyncRoot(Adsi.IAdmObject targetObject, IAdamInfrastructureQueries infrastructureQueries)
	{
		this.targetObject = targetObject;
		this.infrastructureQueries = infrastructureQueries;

		// Constructing an instance can write to the directory, because the objectClass change is
		// committed straight away.
		EnsureSyncRootObjectClassIsAttached();
	}

	public string? OwnerServiceDnsHostName
	{
		get
		{
			string? dnsHostName = targetObject.GetAttributeValue<string?>("adm-SyncRootOwnerDnsHostName", null);

			if (!string.IsNullOrEmpty(dnsHostName))
			{
				return dnsHostName;
			}

			// When the host-name attribute is empty, the stored DN is resolved to a host name on
			// every read. Nothing is cached.
			string? serviceDN = targetObject.GetAttributeValue<string?>("adm-SyncRootOwnerDN", null);

			return !string.IsNullOrEmpty(serviceDN)
				? infrastructureQueries.GetDnsHostName(serviceDN)
				: null;
		}
		set
		{
			// A null or empty value clears the owner and sets the permanent flag to false. It
			// leaves the last access time as it is, and it only stages the change. CommitChanges
			// or SetInfoEx must follow.
			if (string.IsNullOrEmpty(value))
			{
				//Just clear data when neither OwnerServiceDN nor OwnerDnsHostName specified.
				targetObject.Put("adm-SyncRootOwnerDnsHostName", null);
				targetObject.Put("adm-SyncRootOwnerDN", null);
				targetObject.Put("adm-SyncRootOwnerPermanent", (object)false);
			}
			else if (!StringComparer.OrdinalIgnoreCase.Equals(OwnerServiceDnsHostName, value))
			{
				// The DN is resolved before either Put call so that the host name and DN are
				// always staged as a pair.
				string serviceDN = infrastructureQueries.GetDSServiceName(value);

				targetObject.Put("adm-SyncRootOwnerDnsHostName", value);
				targetObject.Put("adm-SyncRootOwnerDN", serviceDN);
			}
		}
	}

	public string? SuccessorServiceDnsHostName
	{
		get
		{
			// An absent successor reads as an empty string, not null.
			return targetObject.GetAttributeValue("adm-SyncRootSuccessorDnsHostName", string.Empty);
		}
	}

	public bool IsOwnerPermanent
	{
		get { return targetObject.GetAttributeValue("adm-SyncRootOwnerPermanent", false); }
		// Like the owner setter, this only stages values. True stores the fixed far-future marker
		// as the last access time. False stores the current UTC time.
		set
		{
			targetObject.Put("adm-SyncRootOwnerPermanent", value);

			if (value)
			{
				targetObject.Put("adm-SyncRootLastAccessTime", permanentOwnerLastAccessTime);
			}
			else
			{
				targetObject.Put("adm-SyncRootLastAccessTime", DateTime.UtcNow);
			}
		}
	}

	public DateTime LastAccessTime
	{
		get
		{
			DateTime lastAccessTimeUtc = targetObject.GetAttributeValue("adm-SyncRootLastAccessTime", DateTime.MinValue);

			// DateTime.MinValue marks an absent attribute and is returned unconverted, so callers
			// can test for it directly.
			return lastAccessTimeUtc == DateTime.MinValue
				? lastAccessTimeUtc
				: lastAccessTimeUtc.ToLocalTime();
		}
	}

	public DateTime LastChangeOwnerTime
	{
		get
		{
			DateTime lastAccessTimeUtc = targetObject.GetAttributeValue("adm-SyncRootLastChangeOwnerTime", DateTime.MinValue);

			return lastAccessTimeUtc == DateTime.MinValue
				? lastAccessTimeUtc
				: lastAccessTimeUtc.ToLocalTime();
		}
	}

	public bool IsSeized
	{
		// ReleaseSyncRoot clears both the permanent flag and the last access time, so after a
		// release this is false.
		get { return IsOwnerPermanent || LastAccessTime != DateTime.MinValue; }
	}

	protected Adsi.IAdmObject TargetObject
	{
		get { return targetObject; }
	}

	protected static string CurrentServiceDnsHostName
	{
		get { return BackendInfo.Instance.NtdsBasicInfo.DnsHostName; }
	}

	public void ReleaseSyncRoot()
	{
		// The successor and the last change owner time stay on the object, so a successor can
		// still be chosen after the release.
		targetObject.Put("adm-SyncRootOwnerDN", null);
		targetObject.Put("adm-SyncRootOwnerDnsHostName", null);
		targetObject.Put("adm-SyncRootLastAccessTime", null);
		targetObject.Put("adm-SyncRootOwnerPermanent", null);

		//Only clear information about owning instance target object object is to be transferred to other instance.
		targetObject.SetInfoEx(new[] { "adm-SyncRootOwnerDnsHostName", "adm-SyncRootOwnerDN",
				"adm-SyncRootLastAccessTime", "adm-SyncRootOwnerPermanent" });
	}

	public bool IsOwnerAlive()
	{
		// Alive means the owner's host name appears, in any case, among the instance host names
		// from the infrastructure queries. With no owner, the result is false.
		string? ownerDnsHostName = OwnerServiceDnsHostName;

		if (string.IsNullOrEmpty(ownerDnsHostName))
		{
			return false;
		}

		IEnumerable<string> instancesDnsHostNames = infrastructureQueries.GetInstancesDnsHostNames();

		foreach (string instanceDnsHostName in instancesDnsHostNames)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(instanceDnsHostName, ownerDnsHostName))
			{
				return true;
			}
		}

		return false;
	}

	//Theoretically this function can "seize" target object by different instances because
	//reading and updating data (Owner, LastAccessTime, LastChangeOwnerTime) is not guaranteed to be atomar.
	public void SeizeSyncRoot(bool resetChangeOwnerTime = false)
	{
		// Both values are read before the owner is overwritten, because after the next step the
		// owner getter returns the current service.
		bool isCurrentServiceOwner = IsCurrentServiceOwner();
		string? previousOwnerDnsHostName = OwnerServiceDnsHostName;

		// This goes through the setter, so the DN is resolved only if ownership really changes.
		OwnerServiceDnsHostName = CurrentServiceDnsHostName;

		targetObject.Put("adm-SyncRootLastAccessTime", DateTime.UtcNow);
		targetObject.Put("adm-SyncRootOwnerPermanent", false);

		// LastChangeOwnerTime is used as a ticket to pass to successors.  In this case would
		// like to break this ticket because of ownership change, so current instance can use it as a ticket
		if (resetChangeOwnerTime)
		{
			targetObject.Put("adm-SyncRootLastChangeOwnerTime", null);
		}
		else if (!isCurrentServiceOwner && !string.IsNullOrEmpty(previousOwnerDnsHostName))
		{
			// The time is stamped only when ownership moves from another named instance. For
			// example, with owner "a" and current service "b" it is stamped. With no owner, or
			// with "b" already the owner, it is not.
			targetObject.Put("adm-SyncRootLastChangeOwnerTime", DateTime.UtcNow);
		}

		// All five ownership attributes are written together. The successor attribute is not
		// written here.
		targetObject.SetInfoEx(new[] {
			"adm-SyncRootOwnerDnsHostName",
			"adm-SyncRootOwnerDN",
			"adm-SyncRootLastAccessTime",
			"adm-SyncRootLastChangeOwnerTime",
			"adm-SyncRootOwnerPermanent"
		});
	}

	//Sets successor to target object based on current monitoring data.
	public void SetSuccessor()
	{
		AdaxesServiceMonitoringData[] monitoringServicesData = AdaxesServiceMonitor.GetData();

		//Sort services by priority: newer services get higher priority
		var comparer = GetComparerForServicesForSuccessor();
		// The comparison returns y compared with x, so the most recently published service sorts
		// first.
		Array.Sort(monitoringServicesData, comparer);

		//Now traverse a list of services and pick the first service with higher priority as successor
		string? successorDnsHostName = null;
		string currentServiceName = CurrentServiceDnsHostName;

		foreach (AdaxesServiceMonitoringData serviceMonitoringData in monitoringServicesData)
		{
			// The current service is skipped, so the successor is the most recently published
			// other service.
			if (StringComparer.OrdinalIgnoreCase.Equals(serviceMonitoringData.DnsHostName, currentServiceName))
			{
				continue;
			}

			successorDnsHostName = serviceMonitoringData.DnsHostName;

			break;
		}

		// This holds when the monitoring data is empty or lists only the current service.
		if (string.IsNullOrEmpty(successorDnsHostName))
		{
			//If there is no available succcessor set attribute to null
			targetObject.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-SyncRootSuccessorDnsHostName", null);
		}
		else
		{
			targetObject.Put("adm-SyncRootSuccessorDnsHostName", successorDnsHostName);
		}

		targetObject.SetInfoEx("adm-SyncRootSuccessorDnsHostName");
	}

	public void TouchSyncRoot()
	{
		//Permanent ownership by current service: LastAccessTime is fixed 01.01.2050
		if (IsOwnerPermanent)
		{
			// Returning here keeps the permanent marker in place of the last access time.
			return;
		}

		//Set current time for LastAccessTime
		targetObject.Put("adm-SyncRootLastAccessTime", DateTime.UtcNow);
		// Only the access time is written, so a touch does not overwrite ownership attributes that
		// another instance changed.
		targetObject.SetInfoEx("adm-SyncRootLastAccessTime");
	}

	public void Reload()
	{
		// GetAllAttributes is used so that subclasses that override it reload their extra
		// attributes too.
		targetObject.GetInfoEx(GetAllAttributes(), 0);
	}

	public void CommitChanges()
	{
		// This is needed after using the OwnerServiceDnsHostName or IsOwnerPermanent setters
		// directly, because they only stage values.
		targetObject.SetInfoEx(GetAllAttributes());
	}

	public bool IsCurrentServiceOwner()
	{
		return StringComparer.OrdinalIgnoreCase.Equals(OwnerServiceDnsHostName, CurrentServiceDnsHostName);
	}

	public static bool IsCurrentServiceOwner(Adsi.IAdmObject obj)
	{
		if (!obj.ObjectInfo.Bound)
		{
			return false;
		}

		// Bound state and object class are checked before constructing an instance, because the
		// constructor would otherwise append the class and write it to the directory.
		if (!HasSyncRootObjectClass(obj))
		{
			return false;
		}

		var syncRoot = new CrossServiceSyncRoot(obj);

		return syncRoot.IsCurrentServiceOwner();
	}

	public bool IsCurrentServiceSuccessor()
	{
		return StringComparer.OrdinalIgnoreCase.Equals(SuccessorServiceDnsHostName, CurrentServiceDnsHostName);
	}

	private void EnsureSyncRootObjectClassIsAttached()
	{
		if (!HasSyncRootObjectClass(targetObject))
		{
			// APPEND adds the class to the existing objectClass values. Only objectClass is
			// committed.
			targetObject.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "objectClass", new object[] { "adm-CrossServiceSyncRoot" });
			targetObject.SetInfoEx("objectClass");
		}
	}

	private static bool HasSyncRootObjectClass(Adsi.IAdmObject obj)
	{
		string?[]? objectClass = obj.GetAttributeValues<string?>("objectClass", false);

		// An object with no readable objectClass values counts as lacking the class.
		if (objectClass == null)
		{
			return false;
		}

		foreach (string? name in objectClass)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-CrossServiceSyncRoot", name))
			{
				return true;
			}
		}

		return false;
	}

	//Can be overridden to put more attributes with ability to preserve derivation of the main on "GetInfoEx" method
	protected virtual string[] GetAllAttributes()
	{
		return AllAttributes;
	}

	/// <summary>
	/// Subclasses can override this to change the successor priority. By default the newest
	/// PublishTimeUtc comes first.
	/// </summary>
	protected virtual Comparison<AdaxesServiceMonitoringData> GetComparerForServicesForSuccessor()
	{
		return (x, y) => DateTime.Compare(y.PublishTimeUtc, x.PublishTimeUtc);
	}
}

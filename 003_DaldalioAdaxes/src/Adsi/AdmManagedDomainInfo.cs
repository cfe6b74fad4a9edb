/*
 * Holds a snapshot of one managed domain's properties, filled in from inside the assembly through
 * internal setters and read through the public and interface members. Most members store and
 * return a field unchanged. A few convert on read: the SID becomes a fresh byte array, the GUID
 * becomes a braced string, and DomainStatus prefers an explicitly set value over one derived from
 * Status. Because the class is marked Serializable, its fields are serialized as they stand.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using System;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	internal class AdmManagedDomainInfo : IManagedDomainInfo, IAdmManagedDomainInfo3
	{
		private string name;

		private string displayName;

		private string netbiosName;

		private string forest;

		private DirectoryType domainType;

		private string defaultNamingContext;

		private Sid securityIdentifier;

		private Guid guid;

		private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode;

		private ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode;

		private ADM_MANAGEDDOMAINSTATUS_ENUM status;

		private bool exchangeInstalled;

		/// <summary>
		/// Kept as an int and cast to and from ADM_EXCHANGE_ORGTYPE_ENUM in the property, so any
		/// value set through the enum comes back unchanged.
		/// </summary>
		private int availableExchangeOrganizationTypes;

		private string[] upnSuffixes;

		private string defaultUpnSuffix;

		/// <summary>
		/// May stay null; the SyncedDomainNames getter then returns an empty array, unlike
		/// UpnSuffixes, which can return null.
		/// </summary>
		private string[] syncedDomainNames;

		/// <summary>
		/// Null until DomainStatus is set; while it is null, the status is derived from the status
		/// field.
		/// </summary>
		private int? domainStatus;

		private bool hasAssociatedM365Tenants;

		public string Name
		{
			get
			{
				return this.name;
			}
			internal set
			{
				this.name = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			internal set
			{
				this.displayName = value;
			}
		}

		public string NetbiosName
		{
			get
			{
				return this.netbiosName;
			}
			internal set
			{
				this.netbiosName = value;
			}
		}

		public string Forest
		{
			get
			{
				return this.forest;
			}
			internal set
			{
				this.forest = value;
			}
		}

		public DirectoryType DomainType
		{
			get
			{
				return this.domainType;
			}
			internal set
			{
				this.domainType = value;
			}
		}

		public string DefaultNamingContext
		{
			get
			{
				return this.defaultNamingContext;
			}
			internal set
			{
				this.defaultNamingContext = value;
			}
		}

		/// <summary>
		/// Builds a new byte array holding the SID's binary form on each call, so changes to the
		/// array do not reach the stored Sid; throws NullReferenceException if no SID was set.
		/// </summary>
		object IAdmManagedDomainInfo.SecurityIdentifier
		{
			get
			{
				byte[] binaryForm = new byte[this.securityIdentifier.BinaryLength];
				this.securityIdentifier.GetBinaryForm(binaryForm, 0);
				return binaryForm;
			}
		}

		string IAdmManagedDomainInfo.Guid
		{
			get
			{
				// The "B" format gives 32 lowercase hex digits in hyphenated groups, enclosed in
				// braces.
				return this.guid.ToString("B");
			}
		}

		public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM Mode
		{
			get
			{
				return this.mode;
			}
			internal set
			{
				this.mode = value;
			}
		}

		public ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ForestMode
		{
			get
			{
				return this.forestMode;
			}
			internal set
			{
				this.forestMode = value;
			}
		}

		public ADM_MANAGEDDOMAINSTATUS_ENUM Status
		{
			get
			{
				return this.status;
			}
			internal set
			{
				this.status = value;
			}
		}

		public bool IsExchangeSupported
		{
			get
			{
				return this.exchangeInstalled;
			}
			internal set
			{
				this.exchangeInstalled = value;
			}
		}

		// IAdmManagedDomainInfo2: answering at all proves the interface is served.
		public void Ping()
		{
		}

		public ADM_EXCHANGE_ORGTYPE_ENUM AvailableExchangeOrganizationTypes
		{
			get
			{
				return (ADM_EXCHANGE_ORGTYPE_ENUM)this.availableExchangeOrganizationTypes;
			}
			internal set
			{
				this.availableExchangeOrganizationTypes = (int)value;
			}
		}

		public string[] UpnSuffixes
		{
			get
			{
				return this.upnSuffixes;
			}
			internal set
			{
				this.upnSuffixes = value;
			}
		}

		public string DefaultUpnSuffix
		{
			get
			{
				return this.defaultUpnSuffix;
			}
			internal set
			{
				this.defaultUpnSuffix = value;
			}
		}

		public string[] SyncedDomainNames
		{
			get
			{
				return this.syncedDomainNames ?? Array.Empty<string>();
			}
			internal set
			{
				this.syncedDomainNames = value;
			}
		}

		public ManagedDomainStatus DomainStatus
		{
			get
			{
				// An explicitly set status always wins over the mapping below.
				if (this.domainStatus.HasValue)
				{
					return (ManagedDomainStatus)this.domainStatus.Value;
				}
				// Example: with nothing set and status INACTIVE, the result is Unavailable;
				// UNREGISTERED gives NoCredentials; OPERATING and any other value give Running.
				switch (this.status)
				{
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE:
					return ManagedDomainStatus.Unavailable;
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED:
					return ManagedDomainStatus.NoCredentials;
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING:
					return ManagedDomainStatus.Running;
				default:
					return ManagedDomainStatus.Running;
				}
			}
			internal set
			{
				// Stored as int? so that "never set" stays distinguishable from every enum value,
				// including zero.
				this.domainStatus = new int?((int)value);
			}
		}

		public bool HasAssociatedM365Tenants
		{
			get
			{
				return this.hasAssociatedM365Tenants;
			}
			internal set
			{
				this.hasAssociatedM365Tenants = value;
			}
		}

		/// <summary>
		/// Typed internal access to the same field that the explicit interface member converts to a
		/// byte array for interface callers.
		/// </summary>
		internal Sid SecurityIdentifier
		{
			get
			{
				return this.securityIdentifier;
			}
			set
			{
				this.securityIdentifier = value;
			}
		}

		internal Guid Guid
		{
			get
			{
				return this.guid;
			}
			set
			{
				this.guid = value;
			}
		}
	}
}

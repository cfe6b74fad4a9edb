/*
 * Exposes the service's managed-domain info as a root DSE entity. It adds domain name, forest name
 * and status properties, and the read-only getters return them by name. The status is translated
 * from the interop enumeration to ADManagedDomainStatus.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	[TypeDescriptor(typeof(ADRootDseTypeDescriptor))]
	public class ADManagedDomain : ADRootDse
	{
		public ADManagedDomain(IAdmManagedDomainInfo managedDomainInfo)
			: this(managedDomainInfo, null)
		{ }

		/// <summary>
		/// Base construction from source runs before managedDomainInfo is checked for null. The
		/// one-argument constructor passes null as source.
		/// </summary>
		public ADManagedDomain(IAdmManagedDomainInfo managedDomainInfo, ADEntity source)
			: base(source)
		{
			if (managedDomainInfo == null)
			{ throw new ArgumentNullException("managedDomainInfo"); }

			ADProperty domainNameProperty = new ADProperty(DomainNamePropertyName,
				managedDomainInfo.Name);
			Properties.Add(domainNameProperty);

			ADProperty forestNameProperty = new ADProperty(ForestNamePropertyName,
				managedDomainInfo.Forest);
			Properties.Add(forestNameProperty);

			ADManagedDomainStatus statusValue;
			// Maps the interop status to ADManagedDomainStatus. Any other value throws
			// ArgumentOutOfRangeException naming managedDomainInfo, so no instance is built with
			// an unmapped status.
			switch (managedDomainInfo.Status)
			{
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE:
					statusValue = ADManagedDomainStatus.Inactive;
					break;
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED:
					statusValue = ADManagedDomainStatus.Unregistered;
					break;
				case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING:
					statusValue = ADManagedDomainStatus.Operating;
					break;
				default:
					throw new ArgumentOutOfRangeException("managedDomainInfo");
			}
			ADProperty statusProperty = new ADProperty(StatusPropertyName,
				statusValue);
			Properties.Add(statusProperty);
		}

		/// <summary>
		/// These getters have no setters; their values are set only by the constructor.
		/// </summary>
		public string DomainName
		{
			get
			{ return (string)GetPropertyValue(DomainNamePropertyName); }
		}

		public string ForestName
		{
			get
			{ return (string)GetPropertyValue(ForestNamePropertyName); }
		}

		public ADManagedDomainStatus Status
		{
			get
			{ return (ADManagedDomainStatus)GetPropertyValue(StatusPropertyName); }
		}

		internal const string DomainNamePropertyName = "DomainName";
		internal const string ForestNamePropertyName = "ForestName";
		internal const string StatusPropertyName = "Status";
	}
}

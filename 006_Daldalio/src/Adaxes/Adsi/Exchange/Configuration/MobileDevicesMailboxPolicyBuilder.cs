using System;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a defines a configuration object builder that represents MobileMailboxPolicy class.
	/// </summary>
	internal class MobileDevicesMailboxPolicyBuilder : MailboxPolicyBuilder
	{
		/// <summary>
		/// Bit values of the msExchMobileFlags attribute; e.g. 0x1002 gives a default policy with a
		/// device password and no non-provisionable devices.
		/// </summary>
		[Flags]
		private enum MobilePolicyFlags
		{
			None							 = 0x0,
			DevicePasswordEnabled			 = 0x2,
			DefaultPolicy					 = 0x1000,
			AllowNonProvisionableDevices	 = 0x20000,
			}

		private bool allowNonProvisionableDevices;
		private bool devicePasswordEnabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="MobileDevicesMailboxPolicyBuilder"/> class.
		/// </summary>
		/// <param name="dn">The distinguished name.</param>
		public MobileDevicesMailboxPolicyBuilder(DN dn)
			: base(dn)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MobileDevicesMailboxPolicyBuilder"/> class.
		/// </summary>
		/// <param name="searchResult">The search result of directory query that provides
		/// the object instance data.</param>
		public MobileDevicesMailboxPolicyBuilder(AdmSearchResult searchResult)
			: base(searchResult)
		{
			// A missing attribute leaves all three flags false.
			int flags = 0;
			if (searchResult.Properties.Contains("msExchMobileFlags"))
			{
				// The direct cast throws if the attribute value is not a boxed int.
				flags = (int)searchResult.Properties["msExchMobileFlags"].Value;
			}

			IsDefaultPolicy = ((flags & (int)MobilePolicyFlags.DefaultPolicy) != 0);
			allowNonProvisionableDevices = ((flags & (int)MobilePolicyFlags.AllowNonProvisionableDevices) != 0);
			devicePasswordEnabled = ((flags & (int)MobilePolicyFlags.DevicePasswordEnabled) != 0);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MobileDevicesMailboxPolicyBuilder"/> class.
		/// </summary>
		/// <param name="propertySet">The predefined attribute set of object.</param>
		public MobileDevicesMailboxPolicyBuilder(MobileMailboxPolicyPropertySet propertySet)
			: base(propertySet)
		{
			// Unset values in the property set keep the field defaults of false.
			if (propertySet.AllowNonProvisionableDevices.HasValue)
			{
				allowNonProvisionableDevices = propertySet.AllowNonProvisionableDevices.Value;
			}

			// The ActiveSync property set supplies password and default flags under its own names;
			// other sets use PasswordEnabled and IsDefault.
			if (propertySet is ActiveSyncMailboxPolicyPropertySet activeSyncPolicyPropertySet)
			{
				if (activeSyncPolicyPropertySet.DevicePasswordEnabled.HasValue)
				{
					devicePasswordEnabled = activeSyncPolicyPropertySet.DevicePasswordEnabled.Value;
				}

				if (activeSyncPolicyPropertySet.IsDefaultPolicy.HasValue)
				{
					IsDefaultPolicy = activeSyncPolicyPropertySet.IsDefaultPolicy.Value;
				}
			}
			else
			{
				if (propertySet.PasswordEnabled.HasValue)
				{
					devicePasswordEnabled = propertySet.PasswordEnabled.Value;
				}

				if (propertySet.IsDefault.HasValue)
				{
					IsDefaultPolicy = propertySet.IsDefault.Value;
				}
			}
		}

		/// <summary>
		/// If <c>true</c>, allow non provisionable EX ActiveSync devices.
		/// </summary>
		public bool AllowNonProvisionableDevices
		{
			get { return allowNonProvisionableDevices; }
			set { allowNonProvisionableDevices = value; }
		}

		/// <summary>
		/// If <c>true</c>, password is required for EX ActiveSync devices.
		/// </summary>
		public bool DevicePasswordEnabled
		{
			get { return devicePasswordEnabled; }
			set { devicePasswordEnabled = value; }
		}

		/// <summary>
		/// Builds an <see cref="MobileDevicesMailboxPolicy"/> object
		/// from the builder.
		/// </summary>
		public override MailboxPolicy BuildObject(ExchangeOrganization exchangeOrganization)
		{
			return new MobileDevicesMailboxPolicy(this, exchangeOrganization);
		}
	}
}

using System;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;
using PSProperty = Daldalio.Adaxes.Adsi.PowerShell.PSProperty;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represents parsed results of output of <c>Get-MobileDeviceStatistics</c> commands.
	/// </summary>
	internal class MobileDeviceStatisticsPropertySet : PSPropertySet
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileDeviceStatisticsPropertySet"/> class.
		/// </summary>
		public MobileDeviceStatisticsPropertySet()
		{
			// Each property is registered under the same name it is later looked up by; adding the
			// same name twice would make the collection's Add fail if it rejects duplicates.
			this.Properties.Add(IdentityName, new PSProperty(IdentityName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceIdName, new PSProperty(DeviceIdName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceTypeName, new PSProperty(DeviceTypeName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceFriendlyNameName, new PSProperty(DeviceFriendlyNameName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceModelName, new PSProperty(DeviceModelName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DevicePhoneNumberName, new PSProperty(DevicePhoneNumberName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceMobileOperatorName, new PSProperty(DeviceMobileOperatorName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceImeiName, new PSProperty(DeviceImeiName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceOSName, new PSProperty(DeviceOSName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceOSLanguageName, new PSProperty(DeviceOSLanguageName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceUserAgentName, new PSProperty(DeviceUserAgentName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DevicePolicyAppliedName, new PSProperty(DevicePolicyAppliedName, PrimitivesPSPropertyConverter.StringConverter));
			// The status, access state, reason and wipe status use enum converters built with 0,
			// while the time fields use the shared date converter.
			this.Properties.Add(DevicePolicyApplicationStatusName, new PSProperty(DevicePolicyApplicationStatusName, devicePolicyApplicationStatusConverter));
			this.Properties.Add(LastPolicyUpdateTimeName, new PSProperty(LastPolicyUpdateTimeName, DateTimePropertyConverter.Instance));
			this.Properties.Add(ClientTypeName, new PSProperty(ClientTypeName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(ClientVersionName, new PSProperty(ClientVersionName, PrimitivesPSPropertyConverter.StringConverter));
			this.Properties.Add(DeviceAccessStateName, new PSProperty(DeviceAccessStateName, deviceAccessStateConverter));
			this.Properties.Add(DeviceAccessStateReasonName, new PSProperty(DeviceAccessStateReasonName, deviceAccessStateReasonConverter));
			this.Properties.Add(StatusName, new PSProperty(StatusName, deviceRemoteWipeStatusConverter));
			this.Properties.Add(FirstSyncTimeName, new PSProperty(FirstSyncTimeName, DateTimePropertyConverter.Instance));
			this.Properties.Add(LastSuccessSyncName, new PSProperty(LastSuccessSyncName, DateTimePropertyConverter.Instance));
			// No converter is given here, so the raw value is kept and later read as int.
			this.Properties.Add(NumberOfFoldersSyncedName, new PSProperty(NumberOfFoldersSyncedName));
		}
		
		/// <summary>
		/// Gets a value of the Identity property of the object.
		/// </summary>
		public string Identity
		{
			get
			{
				return this.Properties[IdentityName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceId property of the object.
		/// </summary>
		public string DeviceId
		{
			get
			{
				return this.Properties[DeviceIdName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceType property of the object.
		/// </summary>
		public string DeviceType
		{
			get
			{
				return this.Properties[DeviceTypeName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceFriendlyName property of the object.
		/// </summary>
		public string DeviceFriendlyName
		{
			get
			{
				return this.Properties[DeviceFriendlyNameName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceModel property of the object.
		/// </summary>
		public string DeviceModel
		{
			get
			{
				return this.Properties[DeviceModelName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DevicePhoneNumber property of the object.
		/// </summary>
		public string DevicePhoneNumber
		{
			get
			{
				return this.Properties[DevicePhoneNumberName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceMobileOperator property of the object.
		/// </summary>
		public string DeviceMobileOperator
		{
			get
			{
				return this.Properties[DeviceMobileOperatorName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceImei property of the object.
		/// </summary>
		public string DeviceImei
		{
			get
			{
				return this.Properties[DeviceImeiName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceOS property of the object.
		/// </summary>
		public string DeviceOS
		{
			get
			{
				return this.Properties[DeviceOSName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceOSLanguage property of the object.
		/// </summary>
		public string DeviceOSLanguage
		{
			get
			{
				return this.Properties[DeviceOSLanguageName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceUserAgent property of the object.
		/// </summary>
		public string DeviceUserAgent
		{
			get
			{
				return this.Properties[DeviceUserAgentName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DevicePolicyApplied property of the object.
		/// </summary>
		public string DevicePolicyApplied
		{
			get
			{
				return this.Properties[DevicePolicyAppliedName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DevicePolicyApplicationStatus property of the object.
		/// </summary>
		public DevicePolicyApplicationStatus DevicePolicyApplicationStatus
		{
			get
			{
				return this.Properties[DevicePolicyApplicationStatusName].GetValueAs<DevicePolicyApplicationStatus>();
			}
		}

		/// <summary>
		/// Gets a value of the LastPolicyUpdateTime property of the object.
		/// </summary>
		public DateTime? LastPolicyUpdateTime
		{
			get
			{
				// The nullable type lets a missing time come back as null instead of a default
				// date.
				return this.Properties[LastPolicyUpdateTimeName].GetValueAs<DateTime?>();
			}
		}

		/// <summary>
		/// Gets a value of the ClientType property of the object.
		/// </summary>
		public string ClientType
		{
			get
			{
				return this.Properties[ClientTypeName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the ClientVersion property of the object.
		/// </summary>
		public string ClientVersion
		{
			get
			{
				return this.Properties[ClientVersionName].GetValueAs<string>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceAccessState property of the object.
		/// </summary>
		public DeviceAccessState DeviceAccessState
		{
			get
			{
				return this.Properties[DeviceAccessStateName].GetValueAs<DeviceAccessState>();
			}
		}

		/// <summary>
		/// Gets a value of the DeviceAccessStateReason property of the object.
		/// </summary>
		public DeviceAccessStateReason DeviceAccessStateReason
		{
			get
			{
				return this.Properties[DeviceAccessStateReasonName].GetValueAs<DeviceAccessStateReason>();
			}
		}

		/// <summary>
		/// Gets a value of the Status property of the object.
		/// </summary>
		public DeviceRemoteWipeStatus Status
		{
			get
			{
				return this.Properties[StatusName].GetValueAs<DeviceRemoteWipeStatus>();
			}
		}

		/// <summary>
		/// Gets a value of the FirstSyncTime property of the object.
		/// </summary>
		public DateTime? FirstSyncTime
		{
			get
			{
				return this.Properties[FirstSyncTimeName].GetValueAs<DateTime?>();
			}
		}

		/// <summary>
		/// Gets a value of the LastSuccessSync property of the object.
		/// </summary>
		public DateTime? LastSuccessSync
		{
			get
			{
				return this.Properties[LastSuccessSyncName].GetValueAs<DateTime?>();
			}
		}

		/// <summary>
		/// Gets a value of the NumberOfFoldersSynced property of the object.
		/// </summary>
		public int NumberOfFoldersSynced
		{
			get
			{
				// Reading as int means the stored value must be convertible to int by GetValueAs.
				return this.Properties[NumberOfFoldersSyncedName].GetValueAs<int>();
			}
		}
		
		/// <summary>
		/// Each enum converter is created with 0 as its second argument, shared by all four
		/// converters declared in this class.
		/// </summary>
		private static readonly EnumPSPropertyConverter devicePolicyApplicationStatusConverter = new EnumPSPropertyConverter(typeof(DevicePolicyApplicationStatus), 0);
		private const string IdentityName = "Identity";
		private const string DeviceIdName = "DeviceId";
		private const string DeviceTypeName = "DeviceType";
		private const string DeviceFriendlyNameName = "DeviceFriendlyName";
		private const string DeviceModelName = "DeviceModel";
		private const string DevicePhoneNumberName = "DevicePhoneNumber";
		private const string DeviceMobileOperatorName = "DeviceMobileOperator";
		private const string DeviceImeiName = "DeviceImei";
		private const string DeviceOSName = "DeviceOS";
		private const string DeviceOSLanguageName = "DeviceOSLanguage";
		private const string DeviceUserAgentName = "DeviceUserAgent";
		private const string DevicePolicyAppliedName = "DevicePolicyApplied";
		private const string DevicePolicyApplicationStatusName = "DevicePolicyApplicationStatus";
		private const string LastPolicyUpdateTimeName = "LastPolicyUpdateTime";
		private const string ClientTypeName = "ClientType";
		private const string ClientVersionName = "ClientVersion";
		private const string DeviceAccessStateName = "DeviceAccessState";
		private const string DeviceAccessStateReasonName = "DeviceAccessStateReason";
		private const string StatusName = "Status";
		private const string FirstSyncTimeName = "FirstSyncTime";
		private const string LastSuccessSyncName = "LastSuccessSync";
		private const string NumberOfFoldersSyncedName = "NumberOfFoldersSynced";
		/// <summary>
		/// These static converters are created once and reused by every instance of the property
		/// set.
		/// </summary>
		private static readonly EnumPSPropertyConverter deviceAccessStateConverter = new EnumPSPropertyConverter(typeof(DeviceAccessState), 0);
		private static readonly EnumPSPropertyConverter deviceAccessStateReasonConverter = new EnumPSPropertyConverter(typeof(DeviceAccessStateReason), 0);
		private static readonly EnumPSPropertyConverter deviceRemoteWipeStatusConverter = new EnumPSPropertyConverter(typeof(DeviceRemoteWipeStatus), 0);
	}
}

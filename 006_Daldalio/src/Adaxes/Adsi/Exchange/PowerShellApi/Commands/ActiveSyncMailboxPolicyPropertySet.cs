/*
 * Adds two nullable boolean policy flags to the mobile mailbox policy fields. Both are registered
 * without a converter and have no setters.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ActiveSyncMailboxPolicyPropertySet : MobileMailboxPolicyPropertySet
	{
		private const string DevicePasswordEnabledName = "DevicePasswordEnabled";
		private const string IsDefaultPolicyName = "IsDefaultPolicy";

		public ActiveSyncMailboxPolicyPropertySet()
		{
			Properties.Add(DevicePasswordEnabledName, new PSProperty(DevicePasswordEnabledName));
			Properties.Add(IsDefaultPolicyName, new PSProperty(IsDefaultPolicyName));
		}

		public bool? DevicePasswordEnabled
		{
			get
			{
				// The getter casts the raw Value directly. A null stored value becomes null, and a
				// value of any type other than bool throws InvalidCastException.
				return (bool?)Properties[DevicePasswordEnabledName].Value;
			}
		}

		public bool? IsDefaultPolicy
		{
			get
			{
				return (bool?)Properties[IsDefaultPolicyName].Value;
			}
		}
	}
}

using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;
using PSProperty = Daldalio.Adaxes.Adsi.PowerShell.PSProperty;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represents parsed results of output of <c>Get-MobileMailboxPolicy</c>, <c>New-MobileMailboxPolicy</c>
	/// or <c>Set-MobileMailboxPolicy</c> commands.
	/// </summary>
	internal class MobileMailboxPolicyPropertySet : ConfigurationObjectPropertySet
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileMailboxPolicyPropertySet"/> class.
		/// </summary>
		public MobileMailboxPolicyPropertySet()
		{
			// No converters are passed, so the raw values are stored and the getters below cast
			// them directly.
			this.Properties.Add(AllowNonProvisionableDevicesName, new PSProperty(AllowNonProvisionableDevicesName));
			this.Properties.Add(PasswordEnabledName, new PSProperty(PasswordEnabledName));
			this.Properties.Add(IsDefaultName, new PSProperty(IsDefaultName));

		}
		
		/// <summary>
		/// Gets a value of the AllowNonProvisionableDevices property of the object.
		/// </summary>
		public bool? AllowNonProvisionableDevices
		{
			get
			{
				// A direct cast to bool? works only if the stored value is null or a boolean; any
				// other type throws InvalidCastException.
				return (bool?)this.Properties[AllowNonProvisionableDevicesName].Value;
			}
		}

		/// <summary>
		/// Gets a value of the PasswordEnabled property of the object.
		/// </summary>
		public bool? PasswordEnabled
		{
			get
			{
				return (bool?)this.Properties[PasswordEnabledName].Value;
			}
		}

		/// <summary>
		/// Gets a value of the IsDefault property of the object.
		/// </summary>
		public bool? IsDefault
		{
			get
			{
				return (bool?)this.Properties[IsDefaultName].Value;
			}
		}
	
		private const string AllowNonProvisionableDevicesName = "AllowNonProvisionableDevices";
		private const string PasswordEnabledName = "PasswordEnabled";
		private const string IsDefaultName = "IsDefault";
	}
}

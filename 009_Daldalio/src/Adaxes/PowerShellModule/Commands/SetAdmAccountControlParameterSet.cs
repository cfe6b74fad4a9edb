/*
 * Exposes each account control flag as a boolean PowerShell parameter for Set-AdmAccountControl,
 * which returns it as its dynamic parameter set. Every property stores its value in the base
 * property bag under a key equal to its own name, and reads it back from there.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	// Introduced for documentation completeness
	// Parameters are documented through dynamic parameters
	public class SetAdmAccountControlParameterSet : PropertyParameterSet
	{
		/// <summary>
		/// The string key must match the property name exactly. The get and set of each flag use
		/// the same key, so renaming a parameter means changing its key in both places.
		/// </summary>
		[Parameter]
		public bool AccountNotDelegated
		{
			get { return GetPropertyValue<bool>("AccountNotDelegated"); }
			set { SetPropertyValue("AccountNotDelegated", value); }
		}

		[Parameter]
		public bool AllowReversiblePasswordEncryption
		{
			get { return GetPropertyValue<bool>("AllowReversiblePasswordEncryption"); }
			set { SetPropertyValue("AllowReversiblePasswordEncryption", value); }
		}

		[Parameter]
		public bool CannotChangePassword
		{
			get { return GetPropertyValue<bool>("CannotChangePassword"); }
			set { SetPropertyValue("CannotChangePassword", value); }
		}

		[Parameter]
		public bool DoesNotRequirePreAuth
		{
			get { return GetPropertyValue<bool>("DoesNotRequirePreAuth"); }
			set { SetPropertyValue("DoesNotRequirePreAuth", value); }
		}
		
		[Parameter]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		[Parameter]
		public bool HomedirRequired
		{
			get { return GetPropertyValue<bool>("HomedirRequired"); }
			set { SetPropertyValue("HomedirRequired", value); }
		}
		
		[Parameter]
		public bool MNSLogonAccount
		{
			get { return GetPropertyValue<bool>("MNSLogonAccount"); }
			set { SetPropertyValue("MNSLogonAccount", value); }
		}

		[Parameter]
		public bool PasswordNeverExpires
		{
			get { return GetPropertyValue<bool>("PasswordNeverExpires"); }
			set { SetPropertyValue("PasswordNeverExpires", value); }
		}

		[Parameter]
		public bool PasswordNotRequired
		{
			get { return GetPropertyValue<bool>("PasswordNotRequired"); }
			set { SetPropertyValue("PasswordNotRequired", value); }
		}

		[Parameter]
		public bool TrustedForDelegation
		{
			get { return GetPropertyValue<bool>("TrustedForDelegation"); }
			set { SetPropertyValue("TrustedForDelegation", value); }
		}

		[Parameter]
		public bool TrustedToAuthForDelegation
		{
			get { return GetPropertyValue<bool>("TrustedToAuthForDelegation"); }
			set { SetPropertyValue("TrustedToAuthForDelegation", value); }
		}
		
		[Parameter]
		public bool UseDESKeyOnly
		{
			get { return GetPropertyValue<bool>("UseDESKeyOnly"); }
			set { SetPropertyValue("UseDESKeyOnly", value); }
		}
	}
}

/*
 * Registers the Deny, User and IsInherited entries in the inherited Properties collection when the
 * set is constructed; each typed accessor then reads or writes the entry stored under its name
 * constant.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Shared entry properties for permission commands; Deny is sent as a switch parameter.
	/// </summary>
	internal abstract class AcePropertySet : PSPropertySet
	{
		/// <summary>
		/// These names are both the keys into Properties and the names used for the entries.
		/// </summary>
		public const string DenyName = "Deny";
		public const string UserName = "User";
		public const string IsInheritedName = "IsInherited";

		protected AcePropertySet()
		{
			Properties.Add(DenyName, new PSProperty(DenyName, SwitchParameterPSPropertyConverter.Instance));
			Properties.Add(UserName, new PSProperty(UserName, StringPSPropertyConverter.Instance));
			// IsInherited gets no converter, so its value is kept exactly as stored, unlike Deny
			// and User.
			Properties.Add(IsInheritedName, new PSProperty(IsInheritedName));
		}

		public bool Deny
		{
			get
			{
				return Properties[DenyName].GetValueAs<bool>();
			}
			set
			{
				Properties[DenyName].Value = value;
			}
		}

		public string User
		{
			get
			{
				return Properties[UserName].GetValueAs<string>();
			}
			set
			{
				Properties[UserName].Value = value;
			}
		}

		public bool IsInherited
		{
			get
			{
				return Properties[IsInheritedName].GetValueAs<bool>();
			}
			set
			{
				Properties[IsInheritedName].Value = value;
			}
		}
	}
}

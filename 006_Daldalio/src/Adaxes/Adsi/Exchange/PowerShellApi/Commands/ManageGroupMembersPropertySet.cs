/*
 * Carries the two arguments of a group member operation, a bypass flag and one member string. Both
 * are PSProperty entries registered without converters, directly on PSPropertySet rather than the
 * recipient hierarchy.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ManageGroupMembersPropertySet : PSPropertySet
	{
		public const string BypassSecurityGroupManagerCheckName = "BypassSecurityGroupManagerCheck";
		public const string MemberName = "Member";

		public ManageGroupMembersPropertySet()
		{
			Properties.Add(BypassSecurityGroupManagerCheckName, new PSProperty(BypassSecurityGroupManagerCheckName));
			Properties.Add(MemberName, new PSProperty(MemberName));
		}

		public bool BypassSecurityGroupManagerCheck
		{
			get { return Properties[BypassSecurityGroupManagerCheckName].GetValueAs<bool>(); }
			set { Properties[BypassSecurityGroupManagerCheckName].Value = value; }
		}

		public string Member
		{
			// Direct cast: null passes, and a non-string value throws.
			get { return (string)Properties[MemberName].Value; }
			set { Properties[MemberName].Value = value; }
		}
	}
}

/*
 * Extends the person entries with one UserPrincipalName entry. It is read with the string
 * converter and exposed without a setter, so this class only reads it.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class MailEnabledUserPropertySet : MailEnabledPersonPropertySet
	{
		public const string UserPrincipalNameName = "UserPrincipalName";

		public MailEnabledUserPropertySet()
		{
			Properties.Add(UserPrincipalNameName, new PSProperty(UserPrincipalNameName, PrimitivesPSPropertyConverter.StringConverter));
		}

		public string UserPrincipalName
		{
			get { return Properties[UserPrincipalNameName].GetValueAs<string>(); }
		}
	}
}

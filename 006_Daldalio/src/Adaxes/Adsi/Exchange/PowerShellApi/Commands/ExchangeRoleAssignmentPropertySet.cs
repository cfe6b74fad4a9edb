/*
 * Reads the Role property of a role assignment result as a string; the constructor registers that
 * property so the Role getter can look it up.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ExchangeRoleAssignmentPropertySet : PSPropertySet
	{
		public ExchangeRoleAssignmentPropertySet()
		{
			Properties.Add(RoleName, new PSProperty(RoleName, PrimitivesPSPropertyConverter.StringConverter));
		}

		private static string RoleName = "Role";

		public string Role { get { return Properties[RoleName].GetValueAs<string>(); } }
	}
}

/*
 * Describes a role entry result with three properties, Name, Role and Parameters, each registered
 * in the constructor and read back through a typed getter.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ExchangeRoleEntryPropertySet : PSPropertySet
	{
		public ExchangeRoleEntryPropertySet()
		{
			Properties.Add(ParameterName, new PSProperty(ParameterName, PrimitivesPSPropertyConverter.StringConverter));
			Properties.Add(RoleName, new PSProperty(RoleName, PrimitivesPSPropertyConverter.StringConverter));
			// Parameters uses the strings converter and is read as a string array, while Name and
			// Role are single strings.
			Properties.Add(ParametersName, new PSProperty(ParametersName, PrimitivesPSPropertyConverter.StringsConverter));
		}

		/// <summary>
		/// Each key is used for both registration and lookup, so changing it changes both.
		/// </summary>
		private static string ParameterName = "Name";
		private static string RoleName = "Role";
		private static string ParametersName = "Parameters";

		public string Name { get { return Properties[ParameterName].GetValueAs<string>(); } }
		public string Role { get { return Properties[RoleName].GetValueAs<string>(); } }
		public string[] Parameters { get { return Properties[ParametersName].GetValueAs<string[]>(); } }
	}
}

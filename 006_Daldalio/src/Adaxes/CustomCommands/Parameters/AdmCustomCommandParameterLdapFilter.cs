/*
 * Custom command parameter for LDAP filter values, built on the generic LDAP filter parameter and
 * exposed to COM.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Parameters;

using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.CustomCommands.Parameters
{
	/// <summary>
	/// Represents an Adaxes Active Directory LDAP filter string parameter collection.
	/// </summary>
	[ComVisible(true)]
	public class AdmCustomCommandParameterLdapFilter : AdmParameterLdapFilter,
		IAdmCustomCommandParameter
	{
		#region IAdmCustomCommandParamter Members

		/// <summary>
		/// Same delegation as the other custom command parameters; the helper assigns warningsArg
		/// and returns the resolved parameter.
		/// </summary>
		public IAdmCustomCommandParameter ResolveValueReferences(IAdmTop targetObjectArg, out string[] warningsArg)
		{
			return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
		}

		#endregion
	}
}

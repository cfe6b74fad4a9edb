/*
 * Custom command parameter for directory object values; it reuses the generic object parameter and
 * adds the custom command interface.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
	/// <summary>
	/// Represents an Adaxes Active Directory custom command object parameter collection.
	/// </summary>
	[ComVisible(true)]
	public class AdmCustomCommandParameterADObject : Adaxes.Parameters.AdmParameterADObject,
		IAdmCustomCommandParameter
	{
		#region IAdmCustomCommandParamter Members

		/// <summary>
		/// Delegates to the shared helper with this instance, so resolution matches the other
		/// custom command parameter types.
		/// </summary>
		public IAdmCustomCommandParameter ResolveValueReferences(IAdmTop targetObjectArg, out string[] warningsArg)
		{
			return CustomCommandParameterHelper.ResolveValueReferences(this, targetObjectArg, out warningsArg);
		}

		#endregion
	}
}

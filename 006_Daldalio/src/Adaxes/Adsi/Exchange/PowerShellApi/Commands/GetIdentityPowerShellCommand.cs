using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represent an PowerShell command that accepts or requires an object identity
	/// and returns an object the properties of which can be read.
	/// </summary>
	internal abstract class GetIdentityPowerShellCommand : IdentityPowerShellCommand
	{
		private PSPropertySet resultPropertySet;

		/// <summary>
		/// Each subclass returns the empty typed set that the first result is loaded into.
		/// </summary>
		protected abstract PSPropertySet CreateEmptyPropertySet();

		#region IPSCommand Members

		/// <summary>
		/// Only the first result is kept. Any further objects are ignored.
		/// </summary>
		public override void ProcessResult(IList<PSObject> results)
		{
			// With no results the previously loaded set stays in place rather than being cleared.
			if (results == null || results.Count == 0)
				return;

			resultPropertySet = CreateEmptyPropertySet();
			resultPropertySet.LoadFromPSObject(results[0]);
		}

		#endregion

		internal PSPropertySet ResultPropertySetInternal
		{
			get { return resultPropertySet;}
			set { resultPropertySet = value;}
		}
	}
}

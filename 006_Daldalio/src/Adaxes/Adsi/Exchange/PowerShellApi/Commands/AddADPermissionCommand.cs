/*
 * Gives the SetIdentityPowerShellCommand base the Add-ADPermission cmdlet name and a new
 * ADAcePropertySet, which holds the rights, object types and user of the permission entry.
 */
using System.DirectoryServices;

using Ado = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Sends Add-ADPermission with the entries in ADAcePropertySet.
	/// </summary>
	internal class AddADPermissionCommand : SetIdentityPowerShellCommand<ADAcePropertySet>
	{
		public override string Name
		{
			get { return "Add-ADPermission"; }
		}

		protected override ADAcePropertySet CreateEmptyPropertySet()
		{
			return new ADAcePropertySet();
		}
	}
}

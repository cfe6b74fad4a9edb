/*
 * Represents the Add-DistributionGroupMember cmdlet. Its parameters are carried by a
 * ManageGroupMembersPropertySet created fresh through CreateEmptyPropertySet.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Marks the command as an Exchange Online cmdlet. BypassSecurityGroupManagerCheck is listed in
	/// CheckRoleWithParameters.
	/// </summary>
	[
		ExchangeOnlineCmdlet(
			CheckRoleWithParameters = new[] { "BypassSecurityGroupManagerCheck" }
		)
	]
	internal class AddDistributionGroupMemberCommand :
		SetIdentityPowerShellCommand<ManageGroupMembersPropertySet>
	{
		public const string CmdletName = "Add-DistributionGroupMember";

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override ManageGroupMembersPropertySet CreateEmptyPropertySet()
		{
			return new ManageGroupMembersPropertySet();
		}

		public new ManageGroupMembersPropertySet PropertySet
		{
			get
			{
				return base.PropertySet;
			}
		}
	}
}

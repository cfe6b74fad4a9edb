/*
 * Issues Remove-DistributionGroupMember with confirmation off. The remaining parameters come from
 * the base command and a ManageGroupMembersPropertySet that this class creates empty.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet(CheckRoleWithParameters = new string[] { @"Confirm", @"BypassSecurityGroupManagerCheck", @"Member" })]
    internal class RemoveDistributionGroupMemberCommand : SetIdentityPowerShellCommand<ManageGroupMembersPropertySet>
    {
        public const string CmdletName = "Remove-DistributionGroupMember";

        public override string Name
        {
            get
            {
                return CmdletName;
            }
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            psCommand.AddParameter("Confirm", false);
        }

        protected override ManageGroupMembersPropertySet CreateEmptyPropertySet()
        {
            return new ManageGroupMembersPropertySet();
        }

        // Hides the base member with a public one of the same type that returns the same object,
        // so callers can reach it through this class.
        public new ManageGroupMembersPropertySet PropertySet
        {
            get
            {
                return base.PropertySet;
            }
        }
    }
}

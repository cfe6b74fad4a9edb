/*
 * Issues Remove-ADPermission with the base command's parameters for an ADAcePropertySet, then
 * passes Confirm as false so the cmdlet does not prompt.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class RemoveADPermissionCommand : SetIdentityPowerShellCommand<ADAcePropertySet>
    {
        public override string Name
        {
            get { return @"Remove-ADPermission"; }
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            psCommand.AddParameter(@"Confirm", false);
        }

        protected override ADAcePropertySet CreateEmptyPropertySet()
        {
            return new ADAcePropertySet();
        }
    }
}

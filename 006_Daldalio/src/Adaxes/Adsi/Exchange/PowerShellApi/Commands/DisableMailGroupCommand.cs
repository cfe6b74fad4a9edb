/*
 * Names the Disable-DistributionGroup cmdlet; parameters and result handling come from
 * DisableMailCommandBase.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class DisableMailGroupCommand : DisableMailCommandBase
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Disable-DistributionGroup"; }
        }

        #endregion
    }
}

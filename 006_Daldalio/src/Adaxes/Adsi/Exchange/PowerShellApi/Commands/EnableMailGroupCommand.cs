/*
 * Names the Enable-DistributionGroup cmdlet; Alias, Confirm and result handling come from
 * EnableMailCommandBase.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class EnableMailGroupCommand : EnableMailCommandBase
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Enable-DistributionGroup"; }
        }

        #endregion
    }
}

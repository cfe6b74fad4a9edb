/*
 * Names the Disable-MailUser cmdlet; parameters and result handling come from
 * DisableMailCommandBase.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class DisableMailUserCommand : DisableMailCommandBase
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Disable-MailUser"; }
        }

        #endregion
    }
}

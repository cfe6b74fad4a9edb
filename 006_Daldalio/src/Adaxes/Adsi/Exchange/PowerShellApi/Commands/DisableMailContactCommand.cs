/*
 * Names the Disable-MailContact cmdlet; parameters and result handling come from
 * DisableMailCommandBase.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class DisableMailContactCommand : DisableMailCommandBase
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Disable-MailContact"; }
        }

        #endregion
    }
}

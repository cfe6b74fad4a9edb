/*
 * Names the Enable-MailContact cmdlet; ExternalEmailAddress, Alias and Confirm come from the
 * person and mail bases.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class EnableMailContactCommand : EnableMailPersonCommand
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Enable-MailContact"; }
        }

        #endregion
    }
}

/*
 * Names the Enable-MailUser cmdlet; ExternalEmailAddress, Alias and Confirm come from
 * EnableMailPersonCommand.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class EnableMailUserCommand : EnableMailPersonCommand
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Enable-MailUser"; }
        }

        #endregion
    }
}

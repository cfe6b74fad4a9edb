namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    using System.Management.Automation;

    using Daldalio.Adaxes.Adsi.PowerShell;
    using Daldalio.Adaxes.Backend;

    /// <summary>
    /// Represents Exchange 2007/2010/2013 <c>Get-Mail*</c> command.
    /// </summary>
    internal abstract class GetMailParametersCommandBase : GetIdentityPowerShellCommand
    {
        /// <summary>
        /// Gets the set of properties read from the result.
        /// </summary>
        public MailRecipientPropertySet ResultPropertySet
        {
            // The cast depends on derived commands creating a MailRecipientPropertySet or a
            // subclass of it. Any other set type would throw InvalidCastException here.
            get { return (MailRecipientPropertySet)this.ResultPropertySetInternal; }
        }
    }
}

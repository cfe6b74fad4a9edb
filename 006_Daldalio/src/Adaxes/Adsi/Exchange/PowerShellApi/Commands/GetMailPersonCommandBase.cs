namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    using System.Management.Automation;

    using Daldalio.Adaxes.Adsi.PowerShell;
    using Daldalio.Adaxes.Backend;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

    /// <summary>
    /// Represents Exchange 2007/2010/2013 <c>Get-Mail*</c> command which retrieves mail parameters that can be applied to a person.
    /// </summary>
    internal abstract class GetMailPersonCommandBase : GetMailParametersCommandBase
    {
        protected override PSPropertySet CreateEmptyPropertySet()
        {
            // Person commands read the person-specific property set. It must be compatible with
            // MailRecipientPropertySet so that ResultPropertySet can cast it.
            return new MailEnabledPersonPropertySet();
        }
    }
}

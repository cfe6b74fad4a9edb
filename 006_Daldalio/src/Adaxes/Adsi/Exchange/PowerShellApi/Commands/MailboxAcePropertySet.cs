/*
 * An ACE for a mailbox whose rights are held as a MailboxRights enum value.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class MailboxAcePropertySet : AcePropertySet
{
    public const string AccessRightsName = "AccessRights";

    private static readonly EnumPSPropertyConverter MailboxAccessRightsConverter = new(typeof(MailboxRights));

    public MailboxAcePropertySet()
    {
        Properties.Add(
            AccessRightsName,
            new PSProperty(AccessRightsName, MailboxAccessRightsConverter)
        );
    }

    public MailboxRights AccessRights
    {
        // When no value is set, 0 is passed as the fallback.
        get { return Properties[AccessRightsName].GetValueAs<MailboxRights>(0); }
        set { Properties[AccessRightsName].Value = value; }
    }
}

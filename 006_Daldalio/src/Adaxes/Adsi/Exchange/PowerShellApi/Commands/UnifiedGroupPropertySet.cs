/*
 * Extends the mail recipient property set with one boolean, AutoSubscribeNewMembers, which is
 * registered without a converter.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class UnifiedGroupPropertySet : MailRecipientPropertySet
    {
        public const string AutoSubscribeNewMembersName = "AutoSubscribeNewMembers";

        public UnifiedGroupPropertySet()
        {
            this.Properties.Add(AutoSubscribeNewMembersName, new PSProperty(AutoSubscribeNewMembersName));
        }

        public bool AutoSubscribeNewMembers
        {
            get
            {
                // False is passed as the fallback value for an entry that holds no usable boolean.
                return this.Properties[AutoSubscribeNewMembersName].GetValueAsBoolean(false);
            }
            set
            {
                this.Properties[AutoSubscribeNewMembersName].Value = value;
            }
        }
    }
}

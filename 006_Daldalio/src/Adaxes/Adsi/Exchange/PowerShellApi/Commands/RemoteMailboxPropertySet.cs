/*
 * Adds a multi-valued ArchiveName entry to the mail recipient properties, exposed as ArchiveNames.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class RemoteMailboxPropertySet : MailRecipientPropertySet
    {
        public const string ArchiveNameName = "ArchiveName";

        public RemoteMailboxPropertySet()
        {
            Properties.Add(ArchiveNameName,
                new PSProperty(ArchiveNameName,
                    PrimitivesPSPropertyConverter.StringsConverter));
        }

        /// <summary>
        /// Casts Value directly instead of calling GetValueAs, so a stored value that is not a
        /// string[] throws InvalidCastException. A null value passes through as null.
        /// </summary>
        public string[] ArchiveNames
        {
            get { return (string[])Properties[ArchiveNameName].Value; }
            set { Properties[ArchiveNameName].Value = value; }
        }
    }
}

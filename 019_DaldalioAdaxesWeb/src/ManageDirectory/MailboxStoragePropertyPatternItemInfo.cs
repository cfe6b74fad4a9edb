namespace Daldalio.Adaxes.Web.ManageDirectory
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Contains an information about a certain item in a property pattern. The specific Exchange mailbox storage functionality.
    /// </summary>
    public class MailboxStoragePropertyPatternItemInfo : PropertyPatternItemInfo
    {
        /// <summary>
        /// AllowedMailboxStorageDatabases property.
        /// </summary>
        private object allowedMailboxStorageDatabases;

        /// <summary>
        /// MailboxStorageSelectionType property.
        /// </summary>
        private ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType;

        /// <summary>
        /// Initializes a new instance of the <see cref="MailboxStoragePropertyPatternItemInfo"/> class.
        /// Use this constructor to fill item data by using IAdmPropertyPatternMailboxStorage.
        /// </summary>
        /// <param name="mailboxItem">Item data.</param>
        /// <param name="propertyPatternDisplayName">Name of a pattern window, that contains this item.</param>
        public MailboxStoragePropertyPatternItemInfo(IAdmMailboxStoragePropertyPatternItemInfo mailboxItem, string propertyPatternDisplayName)
            : base(propertyPatternDisplayName)
        {
            if (null == mailboxItem)
            {
                throw new ArgumentNullException("mailboxItem");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

            object allowedMailboxStorageDatabases = null;
            try
            {
                // A failure reading the allowed databases leaves the value null rather than
                // failing construction.
                allowedMailboxStorageDatabases = mailboxItem.AllowedMailboxStorageDatabases;
            }
            catch (COMException)
            {
            }

            var mailboxStorageSelectionType = mailboxItem.MailboxStorageSelectionType;

            this.allowedMailboxStorageDatabases = allowedMailboxStorageDatabases;
            this.mailboxStorageSelectionType = mailboxStorageSelectionType;
        }

        /// <summary>
        /// Intentionally empty: the first item's values stay as read in the constructor and other
        /// items are ignored.
        /// </summary>
        public override void Merge(IAdmPropertyPatternItemInfo item, string propertyPatternDisplayName)
        {
            // Mailbox storage items are not merged.
        }

        /// <summary>
        /// Gets a value that specifies a list of storage databases that are allowed to be selected.
        /// </summary>
        public object AllowedMailboxStorageDatabases
        {
            get { return allowedMailboxStorageDatabases; }
        }

        /// <summary>
        /// Gets a storage selection type.
        /// </summary>
        public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType
        {
            get { return mailboxStorageSelectionType; }
        }
    }
}

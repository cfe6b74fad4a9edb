/*
 * Groups a storage selection option, a chosen storage id and the list of available mailbox
 * storages into one object.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Configuration.Home.Base;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages
{
    internal class ControlData
    {
        public StorageSelectOption SelectOption { get; set; }
        public string StorageId { get; set; }
        public IList<IMailboxStorageInfo> Storages { get; set; }
    }
}

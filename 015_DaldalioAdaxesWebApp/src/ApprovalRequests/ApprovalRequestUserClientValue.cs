/*
 * Holds a read-only snapshot of an approval request's user: the directory key, display name, logon
 * name and a scheduled-task flag, all set once by the constructor and exposed through getter-only
 * properties.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.ListView.ValueAdapters;
using Daldalio.Adaxes.Web.Core.ListView.ValueAdapters.Conversion;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestUserClientValue
    {
        private readonly DirectoryObjectKey objectKey;

        private readonly string displayName;

        private readonly string userLogonName;

        /// <summary>
        /// Stored as given; nothing ties it to the other fields, so a caller may pass any
        /// combination.
        /// </summary>
        private readonly bool isScheduledTask;

        public ApprovalRequestUserClientValue(DirectoryObjectKey objectKey, string displayName, string userLogonName, bool isScheduledTask)
        {
            this.objectKey = objectKey;
            this.displayName = displayName;
            this.userLogonName = userLogonName;
            this.isScheduledTask = isScheduledTask;
        }

        public DirectoryObjectKey ObjectKey => this.objectKey;

        public string DisplayName => this.displayName;

        public string UserLogonName => this.userLogonName;

        public bool IsScheduledTask => this.isScheduledTask;
    }
}

/*
 * Snapshot of a user for report rows: the GUID, a path derived from it, display and parent names,
 * and three status bits packed into one flags field. Assembly code can change Enrolled and
 * OnPremiseObjectId later. The record collection uses ObjectId and OnPremiseObjectId as keys to
 * group rows belonging to the same user.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [Serializable]
    class PssReportUserInfo
    {
        /// <summary>
        /// Bit values combine; for example, enabled and expired together give 0x5.
        /// </summary>
        [Flags]
        private enum UserFlags
        {
            None = 0x0,
            Enabled = 0x1,
            Enrolled = 0x2,
            Expired = 0x4,
        }

        string path;
        string displayName;
        string parentCanonicalName;
        UserFlags userFlags;

        Guid objectId;
        Guid? onPremiseObjectId;

        public PssReportUserInfo(Guid objectId, string displayName,
            string parentCanonicalName,
            bool enabled, bool enrolled, bool expired)
        {
            this.objectId = objectId;
            // The path is computed once from objectId, so it always matches the GUID given to the
            // constructor.
            this.path = new AdsPath(objectId).ToString();
            this.displayName = displayName;
            this.parentCanonicalName = parentCanonicalName;
            // Starts from no bits, and each true argument ORs in its own bit.
            this.userFlags = UserFlags.None;
            if (enabled)
            {
                this.userFlags |= UserFlags.Enabled;
            }
            if (enrolled)
            {
                this.userFlags |= UserFlags.Enrolled;
            }
            if (expired)
            {
                this.userFlags |= UserFlags.Expired;
            }
        }

        public Guid ObjectId
        {
            get { return objectId; }
        }

        public string Path
        {
            get { return path; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string ParentCanonicalName
        {
            get { return parentCanonicalName; }
        }

        public bool Enabled
        {
            get { return (userFlags & UserFlags.Enabled) != 0; }
        }

        public bool Enrolled
        {
            get { return (userFlags & UserFlags.Enrolled) != 0; }
            // Sets or clears only the Enrolled bit, leaving Enabled and Expired untouched.
            // Example: flags 0x3 set to false become 0x1.
            internal set
            {
                if (value)
                {
                    userFlags |= UserFlags.Enrolled;
                }
                else
                {
                    userFlags &= ~UserFlags.Enrolled;
                }
            }
        }

        public bool Expired
        {
            get { return (userFlags & UserFlags.Expired) != 0; }
        }

        /// <summary>
        /// Null unless set; when set, it acts as a second key for matching records of the same
        /// user.
        /// </summary>
        public Guid? OnPremiseObjectId
        {
            get { return onPremiseObjectId; }
            internal set { onPremiseObjectId = value; }
        }
    }
}

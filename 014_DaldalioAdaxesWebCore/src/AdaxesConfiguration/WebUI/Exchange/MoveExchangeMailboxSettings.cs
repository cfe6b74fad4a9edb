namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
    using System;
    using System.Runtime.Remoting;

    public class MoveExchangeMailboxSettings
    {
        private readonly ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM moveMailboxMode;
        private readonly bool moveMailboxModeHidden;
        /// <summary>
        /// The database ids are nullable, and a null passed to the constructor is stored and
        /// returned unchanged.
        /// </summary>
        private readonly Guid? targetMailboxDBId;
        private readonly bool targetMailboxDBHidden;
        private readonly Guid? targetArchiveDBId;
        private readonly bool targetArchiveDBHidden;
        /// <summary>
        /// The limits are stored without range checks, so any int, including a negative one, comes
        /// back as given.
        /// </summary>
        private readonly int badItemLimit;
        private readonly bool badItemLimitHidden;
        private readonly int largeItemLimit;
        private readonly bool largeItemLimitHidden;

        /// <summary>
        /// The parameter order differs from the field order: the archive database pair comes before
        /// the mailbox database pair, and each item limit follows its Hidden flag. For example,
        /// (mode, false, archiveId, false, mailboxId, false, true, 10, false, 5) gives BadItemLimit
        /// 10 with BadItemLimitHidden true, and LargeItemLimit 5 with LargeItemLimitHidden false.
        /// Both id pairs have the same types, so swapping the archive and mailbox ids still
        /// compiles.
        /// </summary>
        public MoveExchangeMailboxSettings(ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM moveMailboxMode, bool moveMailboxModeHidden,
                                           Guid? targetArchiveDBId, bool targetArchiveDBHidden,
                                           Guid? targetMailboxDBId, bool targetMailboxDBHidden,
                                           bool badItemLimitHidden, int badItemLimit,
                                           bool largeItemLimitHidden, int largeItemLimit)
        {
            this.badItemLimit = badItemLimit;
            this.badItemLimitHidden = badItemLimitHidden;
            this.largeItemLimit = largeItemLimit;
            this.largeItemLimitHidden = largeItemLimitHidden;
            this.moveMailboxMode = moveMailboxMode;
            this.moveMailboxModeHidden = moveMailboxModeHidden;
            this.targetArchiveDBHidden = targetArchiveDBHidden;
            this.targetArchiveDBId = targetArchiveDBId;
            this.targetMailboxDBHidden = targetMailboxDBHidden;
            this.targetMailboxDBId = targetMailboxDBId;
        }

        public ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM MoveMailboxMode
        {
            get
            {
                return this.moveMailboxMode;
            }
        }

        public bool MoveMailboxModeHidden
        {
            get
            {
                return this.moveMailboxModeHidden;
            }
        }

        public Guid? TargetMailboxDBId
        {
            get
            {
                return this.targetMailboxDBId;
            }
        }

        public bool TargetMailboxDBHidden
        {
            get
            {
                return this.targetMailboxDBHidden;
            }
        }

        public Guid? TargetArchiveDBId
        {
            get
            {
                return this.targetArchiveDBId;
            }
        }

        public bool TargetArchiveDBHidden
        {
            get
            {
                return this.targetArchiveDBHidden;
            }
        }

        public int BadItemLimit
        {
            get
            {
                return this.badItemLimit;
            }
        }

        public bool BadItemLimitHidden
        {
            get
            {
                return this.badItemLimitHidden;
            }
        }

        public int LargeItemLimit
        {
            get
            {
                return this.largeItemLimit;
            }
        }

        public bool LargeItemLimitHidden
        {
            get
            {
                return this.largeItemLimitHidden;
            }
        }
    }
}

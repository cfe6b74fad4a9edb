/*
 * Carries the options of a mailbox-move form: the move mode, target mailbox and archive database
 * identifiers, and bad and large item limits. Each option is paired with a flag that hides it, and
 * XmlSerializer writes all of them as attributes of one element.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange
{
    [Serializable]
    public class AdmWebUIMoveExchangeMailboxSettings : IAdmWebUIMoveExchangeMailboxSettings
    {
        private ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM moveMailboxMode;
        private bool moveMailboxModeHidden;
        private string targetMailboxDBId;
        private bool targetMailboxDBHidden;
        private string targetArchiveDBId;
        private bool targetArchiveDBHidden;
        private int badItemLimit;
        private bool badItemLimitHidden;
        private int largeItemLimit;
        private bool largeItemLimitHidden;

        /// <summary>
        /// Ignored by XmlSerializer; the mode is stored through MoveMailboxModeInternal as an
        /// integer attribute, cast without a range check in both directions.
        /// </summary>
        [XmlIgnore]
        public ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM MoveMailboxMode { get => moveMailboxMode; set => moveMailboxMode = value; }

        [XmlAttribute("moveMailboxModeHidden")]
        public bool MoveMailboxModeHidden { get => moveMailboxModeHidden; set => moveMailboxModeHidden = value; }

        /// <summary>
        /// XmlSerializer omits an attribute whose string is null, so an unset identifier reads back
        /// as null; the same applies to TargetArchiveDBId.
        /// </summary>
        [XmlAttribute("targetMailboxDBId")]
        public string TargetMailboxDBId { get => targetMailboxDBId; set => targetMailboxDBId = value; }

        [XmlAttribute("targetMailboxDBHidden")]
        public bool TargetMailboxDBHidden { get => targetMailboxDBHidden; set => targetMailboxDBHidden = value; }

        [XmlAttribute("targetArchiveDBId")]
        public string TargetArchiveDBId { get => targetArchiveDBId; set => targetArchiveDBId = value; }

        [XmlAttribute("targetArchiveDBHidden")]
        public bool TargetArchiveDBHidden { get => targetArchiveDBHidden; set => targetArchiveDBHidden = value; }

        /// <summary>
        /// Value-type attributes are written on every save, so limits left unset store and reload
        /// as 0. No range is enforced here.
        /// </summary>
        [XmlAttribute("badItemLimit")]
        public int BadItemLimit { get => badItemLimit; set => badItemLimit = value; }
        [XmlAttribute("badItemLimitHidden")]
        public bool BadItemLimitHidden { get => badItemLimitHidden; set => badItemLimitHidden = value; }

        [XmlAttribute("largeItemLimit")]
        public int LargeItemLimit { get => largeItemLimit; set => largeItemLimit = value; }

        [XmlAttribute("largeItemLimitHidden")]
        public bool LargeItemLimitHidden { get => largeItemLimitHidden; set => largeItemLimitHidden = value; }

        [XmlAttribute("moveMailboxMode")]
        public int MoveMailboxModeInternal
        {
            get => (int)MoveMailboxMode;
            set => MoveMailboxMode = (ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM)value;
        }
    }
}

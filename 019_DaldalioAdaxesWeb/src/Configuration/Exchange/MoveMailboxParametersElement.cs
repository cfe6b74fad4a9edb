/*
 * Holds the move-mailbox options as a configuration element: a move mode, target and archive
 * mailbox databases, and bad and large item limits, each paired with a hide-from-UI flag. Equals
 * and GetHashCode define value equality over these fields, and count a database Id only when its
 * select option is Specified. IsAllUIElementsAreHidden uses the mode to decide which database
 * pickers matter. CopyTo writes every field into another instance's existing child elements.
 */
using System;
using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.Home.Base;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class MoveMailboxParametersElement : ConfigurationElement, IEquatable<MoveMailboxParametersElement>
    {
        #region Constants
        private const string ModeElementName = "mode";
        private const string TargetDBElementName = "targetDB";
        private const string ArchiveDBElementName = "archiveDB";
        private const string BadItemLimitElementName = "badItemLimit";
        private const string LargeItemLimitElementName = "largeItemLimit";
        #endregion

        /// <summary>
        /// Compares field by field and stops at the first difference. For each database it compares
        /// the hide flag and the select option, and compares the Id only under Specified.
        /// </summary>
        public bool Equals(MoveMailboxParametersElement other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (Mode.Value != other.Mode.Value)
            {
                return false;
            }

            if (Mode.HideFromUI != other.Mode.HideFromUI)
            {
                return false;
            }

            if (TargetDB.HideFromUI != other.TargetDB.HideFromUI)
            {
                return false;
            }

            if (TargetDB.SelectOption != other.TargetDB.SelectOption)
            {
                return false;
            }

            // For example, two target databases that both hold a non-Specified option with
            // different Ids still pass this check.
            if ((StorageSelectOption.Specified == TargetDB.SelectOption) && TargetDB.Id != other.TargetDB.Id)
            {
                return false;
            }

            if (ArchiveDB.HideFromUI != other.ArchiveDB.HideFromUI)
            {
                return false;
            }

            if (ArchiveDB.SelectOption != other.ArchiveDB.SelectOption)
            {
                return false;
            }

            // Same rule for the archive database, checked independently of the target database.
            if ((StorageSelectOption.Specified == ArchiveDB.SelectOption) && ArchiveDB.Id != other.ArchiveDB.Id)
            {
                return false;
            }

            if (BadItemLimit.Value != other.BadItemLimit.Value)
            {
                return false;
            }
            if (BadItemLimit.HideFromUI != other.BadItemLimit.HideFromUI)
            {
                return false;
            }

            if (LargeItemLimit.Value != other.LargeItemLimit.Value)
            {
                return false;
            }
            if (LargeItemLimit.HideFromUI != other.LargeItemLimit.HideFromUI)
            {
                return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((MoveMailboxParametersElement)obj);
        }

        public override int GetHashCode()
        {
            // XORs every field that Equals compares, then folds in each database Id only under
            // Specified, which keeps equal elements on equal hash codes.
            int hashCode = Mode.Value.GetHashCode() ^ Mode.HideFromUI.GetHashCode()
                ^ TargetDB.HideFromUI.GetHashCode() ^ TargetDB.SelectOption.GetHashCode()
                ^ ArchiveDB.HideFromUI.GetHashCode() ^ ArchiveDB.SelectOption.GetHashCode()
                ^ BadItemLimit.Value.GetHashCode() ^ BadItemLimit.HideFromUI.GetHashCode()
                ^ LargeItemLimit.Value.GetHashCode() ^ LargeItemLimit.HideFromUI.GetHashCode();
            if (StorageSelectOption.Specified == TargetDB.SelectOption)
            {
                hashCode ^= TargetDB.Id.GetHashCode();
            }
            if (StorageSelectOption.Specified == ArchiveDB.SelectOption)
            {
                hashCode ^= ArchiveDB.Id.GetHashCode();
            }
            return hashCode;
        }

        [ConfigurationProperty(ModeElementName, IsRequired = false)]
        public HideFromUIElement<MoveMailboxMode> Mode
        {
            get { return (HideFromUIElement<MoveMailboxMode>)base[ModeElementName]; }

            set { base[ModeElementName] = value; }
        }

        [ConfigurationProperty(TargetDBElementName, IsRequired = false)]
        public MailboxDBElement TargetDB
        {
            get { return base[TargetDBElementName] as MailboxDBElement; }

            set { base[TargetDBElementName] = value; }
        }

        [ConfigurationProperty(ArchiveDBElementName, IsRequired = false)]
        public MailboxDBElement ArchiveDB
        {
            get { return base[ArchiveDBElementName] as MailboxDBElement; }

            set { base[ArchiveDBElementName] = value; }
        }

        [ConfigurationProperty(BadItemLimitElementName, IsRequired = false)]
        public HideFromUIElement<int> BadItemLimit
        {
            get { return (HideFromUIElement<int>)base[BadItemLimitElementName]; }

            set { base[BadItemLimitElementName] = value; }
        }

        [ConfigurationProperty(LargeItemLimitElementName, IsRequired = false)]
        public HideFromUIElement<int> LargeItemLimit
        {
            get { return (HideFromUIElement<int>)base[LargeItemLimitElementName]; }

            set { base[LargeItemLimitElementName] = value; }
        }

        /// <summary>
        /// Decides whether every relevant part is hidden: the mode must be hidden, and each
        /// database counts only when the mode can use it. The two item limits do not affect the
        /// result.
        /// </summary>
        public bool IsAllUIElementsAreHidden
        {
            get
            {
                // A visible mode selector alone makes the result false.
                if (!Mode.HideFromUI)
                {
                    return false;
                }

                // Past the first check Mode.HideFromUI is true, so this reduces to: a visible
                // target database makes the result false unless the mode is ArchiveOnly. For
                // example, a hidden mode set to ArchiveOnly, a visible target and a hidden archive
                // give true.
                if (!TargetDB.HideFromUI && (!Mode.HideFromUI || Mode.Value != MoveMailboxMode.ArchiveOnly)) 
                {
                    return false;
                }

                // Likewise, a visible archive database makes the result false unless the mode is
                // PrimaryOnly.
                if (!ArchiveDB.HideFromUI && (!Mode.HideFromUI || Mode.Value != MoveMailboxMode.PrimaryOnly))
                {
                    return false;
                }
                
                return true;
            }
        }

        /// <summary>
        /// Writes into dst's existing child elements rather than replacing them, so each must be
        /// non-null on dst; Ids are copied whatever the select option.
        /// </summary>
        public void CopyTo(MoveMailboxParametersElement dst)
        {
            if (dst == null)
            {
                throw new ArgumentNullException("dst");
            }

            dst.Mode.Value = Mode.Value;
            dst.Mode.HideFromUI = Mode.HideFromUI;

            dst.TargetDB.Id = TargetDB.Id;
            dst.TargetDB.SelectOption = TargetDB.SelectOption;
            dst.TargetDB.HideFromUI = TargetDB.HideFromUI;

            dst.ArchiveDB.Id = ArchiveDB.Id;
            dst.ArchiveDB.SelectOption = ArchiveDB.SelectOption;
            dst.ArchiveDB.HideFromUI = ArchiveDB.HideFromUI;

            dst.BadItemLimit.Value = BadItemLimit.Value;
            dst.BadItemLimit.HideFromUI = BadItemLimit.HideFromUI;

            dst.LargeItemLimit.Value = LargeItemLimit.Value;
            dst.LargeItemLimit.HideFromUI = LargeItemLimit.HideFromUI;
        }
    }
}

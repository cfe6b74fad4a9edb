/*
 * Copies legacy move-mailbox parameters into the new move-mailbox settings object. MigrateCore
 * writes five values, each followed by its HideFromUI flag: the move mode converted through
 * EnumsConverter, the target mailbox and archive database ids, and the bad and large item limits.
 * SetDefaultsCore resets the same ten properties to the enum's default value, empty ids, zero
 * limits and false hidden flags.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using LegacyConfiguration = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Exchange
{
    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUIMoveExchangeMailboxSettings"/> interface.
    /// </summary>
    internal class MoveExchangeMailboxSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Specifies an object to migrate the settings to.
        /// </summary>
        private IAdmWebUIMoveExchangeMailboxSettings target;

        /// <summary>
        /// Creates a new instance of the <see cref="MoveExchangeMailboxSettingsMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the settings to.</param>
        public MoveExchangeMailboxSettingsMigrator(IAdmWebUIMoveExchangeMailboxSettings target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            // The source must be the legacy move-mailbox parameters element. Its Mode, TargetDB,
            // ArchiveDB, BadItemLimit and LargeItemLimit entries are read without null checks, so
            // each of them must be present.
            LegacyConfiguration.Exchange.MoveMailboxParametersElement elem =
                    (LegacyConfiguration.Exchange.MoveMailboxParametersElement)source;

            using (new SectionMark("MoveMailboxMode"))
            {
                // The mode value is mapped through EnumsConverter, while its hidden flag is copied
                // as is.
                target.MoveMailboxMode = EnumsConverter.ConvertMoveMailboxMode(elem.Mode.Value);
            }
            using (new SectionMark("MoveMailboxModeHidden"))
            {
                target.MoveMailboxModeHidden = elem.Mode.HideFromUI;
            }

            using (new SectionMark("TargetMailboxDBId"))
            {
                // Database ids are copied unchanged, with no check that they are set.
                target.TargetMailboxDBId = elem.TargetDB.Id;
            }
            using (new SectionMark("TargetMailboxDBHidden"))
            {
                target.TargetMailboxDBHidden = elem.TargetDB.HideFromUI;
            }

            using (new SectionMark("TargetArchiveDBId"))
            {
                target.TargetArchiveDBId = elem.ArchiveDB.Id;
            }
            using (new SectionMark("TargetArchiveDBHidden"))
            {
                target.TargetArchiveDBHidden = elem.ArchiveDB.HideFromUI;
            }

            using (new SectionMark("BadItemLimit"))
            {
                // Item limits copy the legacy numeric value directly; SetDefaultsCore uses 0 for
                // both.
                target.BadItemLimit = elem.BadItemLimit.Value;
            }
            using (new SectionMark("BadItemLimitHidden"))
            {
                target.BadItemLimitHidden = elem.BadItemLimit.HideFromUI;
            }

            using (new SectionMark("LargeItemLimit"))
            {
                target.LargeItemLimit = elem.LargeItemLimit.Value;
            }
            using (new SectionMark("LargeItemLimitHidden"))
            {
                target.LargeItemLimitHidden = elem.LargeItemLimit.HideFromUI;
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            // default(...) is the enum's zero value, so the mode resets to whichever member has
            // that value, if any.
            target.MoveMailboxMode = default(ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM);
            target.MoveMailboxModeHidden = false;

            target.TargetMailboxDBId = string.Empty;
            target.TargetMailboxDBHidden = false;

            target.TargetArchiveDBId = string.Empty;
            target.TargetArchiveDBHidden = false;

            target.BadItemLimit = 0;
            target.BadItemLimitHidden = false;

            target.LargeItemLimit = 0;
            target.LargeItemLimitHidden = false;
        }
    }
}

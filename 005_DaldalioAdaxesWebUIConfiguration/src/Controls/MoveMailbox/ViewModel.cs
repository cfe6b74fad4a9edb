/*
 * Holds the mailbox move settings the view binds to: the mode, the target and archive databases
 * with their selection state, and the two item limits, each paired with a hide-from-UI flag. Every
 * property has a private backing field and a setter that goes through ViewModelBase.Set, passing a
 * PropertyChangedEventArgs created once for the class. This lets the view's BindingSource learn of
 * changes the presenter makes. The class holds no rules of its own; the presenter decides which
 * values are set and when.
 */
using System.ComponentModel;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
    /// <summary>
    /// Holds the state of the mailbox move parameters; each setter raises PropertyChanged through
    /// Set with cached event args.
    /// </summary>
    internal class ViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Built once from IViewModel property expressions. Each argument takes its property name
        /// from a compiler-checked expression rather than a string literal, and every change
        /// notification for that property reuses the same object.
        /// </summary>
        private static readonly PropertyChangedEventArgs modeChangedArgs = CreateArgs<IViewModel>(m => m.Mode);
        private static readonly PropertyChangedEventArgs modeHideFromUIChangedArgs = CreateArgs<IViewModel>(m => m.ModeHideFromUI);
        /// <summary>
        /// The id and the display name raise separate notifications. The view binds only the
        /// display text, while BrowseDb reads the id to preselect a database in the dialog.
        /// </summary>
        private static readonly PropertyChangedEventArgs targetDbIdChangedArgs = CreateArgs<IViewModel>(m => m.TargetDbId);
        private static readonly PropertyChangedEventArgs targetDbDisplayChangedArgs = CreateArgs<IViewModel>(m => m.TargetDbDisplay);
        private static readonly PropertyChangedEventArgs targetDbHideFromUIChangedArgs = CreateArgs<IViewModel>(m => m.TargetDbHideFromUI);
        /// <summary>
        /// BrowseDb reads this value to seed the dialog with automatic or specific selection.
        /// </summary>
        private static readonly PropertyChangedEventArgs targetDbSelectOptionChangedArgs = CreateArgs<IViewModel>(m => m.TargetDbSelectOption);
        private static readonly PropertyChangedEventArgs targetDbEnabledChangedArgs = CreateArgs<IViewModel>(m => m.TargetDbEnabled);
        private static readonly PropertyChangedEventArgs targetDbClearEnabledChangedArgs = CreateArgs<IViewModel>(m => m.TargetDbClearEnabled);
        private static readonly PropertyChangedEventArgs archiveDbIdChangedArgs = CreateArgs<IViewModel>(m => m.ArchiveDbId);
        private static readonly PropertyChangedEventArgs archiveDbDisplayChangedArgs = CreateArgs<IViewModel>(m => m.ArchiveDbDisplay);
        private static readonly PropertyChangedEventArgs archiveDbHideFromUIChangedArgs = CreateArgs<IViewModel>(m => m.ArchiveDbHideFromUI);
        private static readonly PropertyChangedEventArgs archiveDbSelectOptionChangedArgs = CreateArgs<IViewModel>(m => m.ArchiveDbSelectOption);
        private static readonly PropertyChangedEventArgs archiveDbEnabledChangedArgs = CreateArgs<IViewModel>(m => m.ArchiveDbEnabled);
        private static readonly PropertyChangedEventArgs archiveDbClearEnabledChangedArgs = CreateArgs<IViewModel>(m => m.ArchiveDbClearEnabled);
        private static readonly PropertyChangedEventArgs badItemLimitChangedArgs = CreateArgs<IViewModel>(m => m.BadItemLimit);
        private static readonly PropertyChangedEventArgs badItemLimitHideFromUIChangedArgs = CreateArgs<IViewModel>(m => m.BadItemLimitHideFromUI);
        private static readonly PropertyChangedEventArgs largeItemLimitChangedArgs = CreateArgs<IViewModel>(m => m.LargeItemLimit);
        private static readonly PropertyChangedEventArgs largeItemLimitHideFromUIChangedArgs = CreateArgs<IViewModel>(m => m.LargeItemLimitHideFromUI);

        /// <summary>
        /// Holds the enum's zero value until the presenter fills the model.
        /// </summary>
        private MoveMailboxMode mode;

        public MoveMailboxMode Mode
        {
            get { return this.mode; }
            set { Set(ref this.mode, value, modeChangedArgs); }
        }

        private bool modeHideFromUI;

        public bool ModeHideFromUI
        {
            get { return this.modeHideFromUI; }
            set { Set(ref this.modeHideFromUI, value, modeHideFromUIChangedArgs); }
        }

        private string targetDbId;

        /// <summary>
        /// The id of the chosen target database in the form Helper lists it, the database's
        /// ObjectGuid as a string. The picker returns it empty when the choice is automatic.
        /// </summary>
        public string TargetDbId
        {
            get { return this.targetDbId; }
            set { Set(ref this.targetDbId, value, targetDbIdChangedArgs); }
        }

        private string targetDbDisplay;

        /// <summary>
        /// The text shown in the read-only target box. It is kept apart from the id so the box can
        /// show a name while the id is what BrowseDb hands to the dialog.
        /// </summary>
        public string TargetDbDisplay
        {
            get { return this.targetDbDisplay; }
            set { Set(ref this.targetDbDisplay, value, targetDbDisplayChangedArgs); }
        }

        private bool targetDbHideFromUI;

        public bool TargetDbHideFromUI
        {
            get { return this.targetDbHideFromUI; }
            set { Set(ref this.targetDbHideFromUI, value, targetDbHideFromUIChangedArgs); }
        }

        private StorageSelectOption targetDbSelectOption;

        public StorageSelectOption TargetDbSelectOption
        {
            get { return this.targetDbSelectOption; }
            set { Set(ref this.targetDbSelectOption, value, targetDbSelectOptionChangedArgs); }
        }

        private bool targetDbEnabled;

        /// <summary>
        /// Bound read-only to the target panel's Enabled, so the view never writes it back; the
        /// presenter sets it.
        /// </summary>
        public bool TargetDbEnabled
        {
            get { return this.targetDbEnabled; }
            set { Set(ref this.targetDbEnabled, value, targetDbEnabledChangedArgs); }
        }

        private bool targetDbClearEnabled;

        /// <summary>
        /// Drives the Enabled state of the target clear button in the same way.
        /// </summary>
        public bool TargetDbClearEnabled
        {
            get { return this.targetDbClearEnabled; }
            set { Set(ref this.targetDbClearEnabled, value, targetDbClearEnabledChangedArgs); }
        }

        private string archiveDbId;

        /// <summary>
        /// The archive counterparts of the target properties; BrowseDb uses this set when its
        /// archive flag is true.
        /// </summary>
        public string ArchiveDbId
        {
            get { return this.archiveDbId; }
            set { Set(ref this.archiveDbId, value, archiveDbIdChangedArgs); }
        }

        private string archiveDbDisplay;

        public string ArchiveDbDisplay
        {
            get { return this.archiveDbDisplay; }
            set { Set(ref this.archiveDbDisplay, value, archiveDbDisplayChangedArgs); }
        }

        private bool archiveDbHideFromUI;

        public bool ArchiveDbHideFromUI
        {
            get { return this.archiveDbHideFromUI; }
            set { Set(ref this.archiveDbHideFromUI, value, archiveDbHideFromUIChangedArgs); }
        }

        private StorageSelectOption archiveDbSelectOption;

        public StorageSelectOption ArchiveDbSelectOption
        {
            get { return this.archiveDbSelectOption; }
            set { Set(ref this.archiveDbSelectOption, value, archiveDbSelectOptionChangedArgs); }
        }

        private bool archiveDbEnabled;

        public bool ArchiveDbEnabled
        {
            get { return this.archiveDbEnabled; }
            set { Set(ref this.archiveDbEnabled, value, archiveDbEnabledChangedArgs); }
        }

        private bool archiveDbClearEnabled;

        public bool ArchiveDbClearEnabled
        {
            get { return this.archiveDbClearEnabled; }
            set { Set(ref this.archiveDbClearEnabled, value, archiveDbClearEnabledChangedArgs); }
        }

        private string badItemLimit;

        /// <summary>
        /// Kept as the typed text, so the text box binding needs no conversion. Text that is not a
        /// number stays here unchanged, because the model does not parse it.
        /// </summary>
        public string BadItemLimit
        {
            get { return this.badItemLimit; }
            set { Set(ref this.badItemLimit, value, badItemLimitChangedArgs); }
        }

        private bool badItemLimitHideFromUI;

        /// <summary>
        /// Bound to the check box in the bad item limit row; true marks the limit as hidden from
        /// the web interface's users.
        /// </summary>
        public bool BadItemLimitHideFromUI
        {
            get { return this.badItemLimitHideFromUI; }
            set { Set(ref this.badItemLimitHideFromUI, value, badItemLimitHideFromUIChangedArgs); }
        }

        private string largeItemLimit;

        public string LargeItemLimit
        {
            get { return this.largeItemLimit; }
            set { Set(ref this.largeItemLimit, value, largeItemLimitChangedArgs); }
        }

        private bool largeItemLimitHideFromUI;

        /// <summary>
        /// The last of the eighteen properties; each one follows the same pattern of backing field,
        /// getter and Set with its cached args.
        /// </summary>
        public bool LargeItemLimitHideFromUI
        {
            get { return this.largeItemLimitHideFromUI; }
            set { Set(ref this.largeItemLimitHideFromUI, value, largeItemLimitHideFromUIChangedArgs); }
        }
    }
}

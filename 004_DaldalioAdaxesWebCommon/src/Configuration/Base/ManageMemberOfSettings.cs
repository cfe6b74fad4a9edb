using System;

using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    /// <summary>
    /// Setting for Manage &amp; View members dialog window.
    /// </summary>
    public class ManageMemberOfSettings
    {
        /// <summary>
        /// These flags are not readonly but are assigned only in the constructor.
        /// </summary>
        private bool isAddGroupEnabled;
        private bool addGroupAutoStartSearchEnabled;
        private bool isRemoveGroupEnabled;
        private readonly DisplayCheckboxOptions indirectMembershipOptions;
        private readonly GroupFilterSettings filterSettings;
        /// <summary>
        /// May be null. The constructor does not check it.
        /// </summary>
        private readonly ColumnSettingsCustomization columnsCustomization;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageMemberOfSettings"/> class.
        /// </summary>
        /// <param name="isAddGroupEnabled">Whether create function is enabled.</param>
        /// <param name="isRemoveGroupEnabled">Whether remove function is enabled.</param>
        /// <param name="indirectMembershipOptions">Display options for indirect membership.</param>
        /// <param name="filterSettings">Filter settings.</param>
        /// 
        /// <exception cref="ArgumentNullException">
        ///   <para>
        ///     <paramref name="indirectMembershipOptions"/> is a null reference.
        ///   </para>
        ///   <para>
        ///     -or-
        ///   </para>
        ///   <para>
        ///     <paramref name="filterSettings"/> is a null reference.
        ///   </para>
        /// </exception>
        public ManageMemberOfSettings(bool isAddGroupEnabled, bool addGroupAutoStartSearchEnabled, bool isRemoveGroupEnabled,
            DisplayCheckboxOptions indirectMembershipOptions, GroupFilterSettings filterSettings, ColumnSettingsCustomization columnsCustomization)
        {
            // The checkbox and filter options are required, so these properties are never null.
            if (indirectMembershipOptions == null)
            {
                throw new ArgumentNullException("indirectMembershipOptions");
            }
            if (filterSettings == null)
            {
                throw new ArgumentNullException("filterSettings");
            }

            this.isAddGroupEnabled = isAddGroupEnabled;
            this.addGroupAutoStartSearchEnabled = addGroupAutoStartSearchEnabled;
            this.isRemoveGroupEnabled = isRemoveGroupEnabled;
            this.indirectMembershipOptions = indirectMembershipOptions;
            this.filterSettings = filterSettings;
            this.columnsCustomization = columnsCustomization;
        }

        /// <summary>
        /// Gets whether create function is enabled.
        /// </summary>
        public bool IsAddGroupEnabled
        {
            get
            {
                return isAddGroupEnabled;
            }
        }

        /// <summary>
        /// Gets whether automatic start of search is enabled in dialog window
        /// for creation of new group membership.
        /// </summary>
        public bool AddGroupAutoStartSearchEnabled
        {
            get
            {
                return addGroupAutoStartSearchEnabled;
            }
        }

        /// <summary>
        /// Gets whether remove function is enabled.
        /// </summary>
        public bool IsRemoveGroupEnabled
        {
            get
            {
                return isRemoveGroupEnabled;
            }
        }

        /// <summary>
        /// Gets display options for indirect membership.
        /// </summary>
        public DisplayCheckboxOptions IndirectMembershipOptions
        {
            get
            {
                return indirectMembershipOptions;
            }
        }

        /// <summary>
        /// Gets filter settings.
        /// </summary>
        public GroupFilterSettings FilterSettings
        {
            get
            {
                return filterSettings;
            }
        }

        public ColumnSettingsCustomization ColumnsCustomization
        {
            get
            {
                return columnsCustomization;
            }
        }
    }
}

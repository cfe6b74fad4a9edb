using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    /// <summary>
    /// Setting for Manage &amp; View members dialog window.
    /// </summary>
    public class ManageGroupMembersSettings
    {
        /// <summary>
        /// The settings are immutable once constructed.
        /// </summary>
        private readonly bool isAddMemberEnabled;
        private readonly bool addMemberAutoStartSearchEnabled;
        private readonly bool isRemoveMemberEnabled;
        private readonly DisplayCheckboxOptions indirectMembershipOptions;
        private readonly MembersFilterSettings filterSettings;
        /// <summary>
        /// May be null. The constructor does not check it, unlike the other reference arguments.
        /// </summary>
        private readonly ColumnSettingsCustomization columnsCustomization;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageGroupMembersSettings"/> class.
        /// </summary>
        /// <param name="isAddMemberEnabled">Whether create function
        /// is enabled.</param>
        /// <param name="isRemoveMemberEnabled">Whether remove function
        /// is enabled.</param>
        /// <param name="indirectMembershipOptions">Display options for
        /// indirect membership.</param>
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
        public ManageGroupMembersSettings(bool isAddMemberEnabled, bool addMemberAutoStartSearchEnabled, bool isRemoveMemberEnabled, 
            DisplayCheckboxOptions indirectMembershipOptions, MembersFilterSettings filterSettings,
            ColumnSettingsCustomization columnsCustomization)
        {
            // The checkbox and filter options are required. Callers can read them without null
            // checks.
            if (indirectMembershipOptions == null)
            {
                throw new ArgumentNullException("indirectMembershipOptions");
            }
            if (filterSettings == null)
            {
                throw new ArgumentNullException("filterSettings");
            }

            this.isAddMemberEnabled = isAddMemberEnabled;
            this.isRemoveMemberEnabled = isRemoveMemberEnabled;
            this.indirectMembershipOptions = indirectMembershipOptions;
            this.filterSettings = filterSettings;
            this.addMemberAutoStartSearchEnabled = addMemberAutoStartSearchEnabled;
            this.columnsCustomization = columnsCustomization;
        }

        /// <summary>
        /// Gets whether create function is enabled.
        /// </summary>
        public bool IsAddMemberEnabled
        {
            get
            {
                return isAddMemberEnabled;
            }
        }

        /// <summary>
        /// Gets whether automatic start of search is enabled in dialog window
        /// for creation of new group membership.
        /// </summary>
        public bool AddMemberAutoStartSearchEnabled
        {
            get
            {
                return addMemberAutoStartSearchEnabled;
            }
        }

        /// <summary>
        /// Gets whether remove function is enabled.
        /// </summary>
        public bool IsRemoveMemberEnabled
        {
            get
            {
                return isRemoveMemberEnabled;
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
        public MembersFilterSettings FilterSettings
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

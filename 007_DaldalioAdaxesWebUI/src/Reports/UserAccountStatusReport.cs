namespace Daldalio.Adaxes.Web.UI.Reports
{
    using System;
    using System.Text;
    using System.Web.UI;

    using Resources;

    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.Common.Controls.GridView;

    /// <summary>
    /// Provides methods for manipulating user accounts status reports.
    /// </summary>
    public class UserAccountStatusReport : StatusReport
    {
        /// <summary>
        /// Gets the description of this report.
        /// </summary>
        /// <value>The description.</value>
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UserAccountStatusDescription;
            }
        }

        /// <summary>
        /// Gets the name of this report.
        /// </summary>
        /// <value>The name.</value>
        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UserAccountStatus;
            }
        }

        /// <summary>
        /// Gets the options specific description of the report.
        /// </summary>
        /// <value>The options specific description.</value>
        protected override string OptionsSpecificDescription
        {
            get
            {
                // Any value other than true for Enabled falls through to the disabled-users
                // description. This matches InitDirectoryGridView, where only true selects enabled
                // accounts.
                if (this.Enabled == false)
                {
                    return ReportsEmbeddedStrings.DisabledUsersDescription;
                }

                return ReportsEmbeddedStrings.EnabledUsersDescription;
            }
        }

        /// <summary>
        /// Implements initialization of the grid view, bound to the report.
        /// </summary>
        /// <param name="gridView">The grid view, bound to this report.</param>
        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            StringBuilder innerFilter = new StringBuilder();

            innerFilter.Append("(&");

            innerFilter.Append(FilterBuilder.Create("objectCategory", "person"));
            innerFilter.Append(FilterBuilder.Create("objectClass", "user"));
            innerFilter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 0x30000000));

            // Bit 2 of userAccountControl is the account-disabled flag. Enabled accounts are those
            // where that bit is not set.
            if (this.Enabled == true)
            {
                // accounts with the disabled flag not set:
                innerFilter.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("userAccountControl", 2)));
            }
            else
            {
                // accounts with the disabled flag set:
                innerFilter.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", 2));
            }

            innerFilter.Append(")");

            gridView.SearchFilter = innerFilter.ToString();
        }

        /// <summary>
        /// Creates the options control, which gets displayed in the options panel.
        /// </summary>
        /// <returns>A newly created options control or null if there is no options.</returns>
        protected override Control CreateOptionsControl()
        {
            // The base class creates the option controls, including CaptionLabel, so its call must
            // come first.
            Control optionsControl = base.CreateOptionsControl();
            
            this.CaptionLabel.Text = ReportsEmbeddedStrings.SelectAccountStatus + "&nbsp;";
            
            return optionsControl;
        }
    }
}

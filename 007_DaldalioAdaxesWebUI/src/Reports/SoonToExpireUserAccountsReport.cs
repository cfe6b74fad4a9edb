namespace Daldalio.Adaxes.Web.UI.Reports
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Web.UI;

    using Resources;

    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.Common.Controls.GridView;

    /// <summary>
    /// Provides methods for manipulating soon to expire user accounts report.
    /// </summary>
    public class SoonToExpireUserAccountsReport : DaysNumberReport
    {
        /// <summary>
        /// Gets the description of this report.
        /// </summary>
        /// <value>The description.</value>
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.SoonToExpireUserAccountsDescription;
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
                return string.Format(
                    CultureInfo.CurrentCulture,
                    ReportsEmbeddedStrings.SoonToExpireUserAccountsOptionsDescriptionTemplate,
                    DaysNumber);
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
                return ReportsEmbeddedStrings.SoonToExpireUserAccounts;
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

            // user accounts that expire within the DaysNumber days:
            long maxFutureFileTime = DateTime.Now.AddDays(DaysNumber).ToFileTime();

            // not expired user account:
            long currFileTime = DateTime.Now.ToFileTime();

            // Builds an LDAP filter that is an AND of every appended clause; the opening "(&" must
            // be matched by the closing ")" appended after the last clause.
            StringBuilder innerFilter = new StringBuilder("(&");

            innerFilter.Append(FilterBuilder.Create("objectCategory", "person"));
            innerFilter.Append(FilterBuilder.Create("objectClass", "user"));
            // Bitwise-AND match on sAMAccountType limits the results to user accounts as well as
            // the category and class checks.
            innerFilter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 0x30000000));
            // accountExpires of 0 means the account never expires, so such accounts are left out
            // rather than treated as already expired.
            innerFilter.Append(
                FilterBuilder.CreateNegation(FilterBuilder.Create("accountExpires", 0.ToString(CultureInfo.InvariantCulture))));

            // long.MaxValue is the other "never expires" marker for accountExpires and is excluded
            // for the same reason.
            innerFilter.Append(
                FilterBuilder.CreateNegation(FilterBuilder.Create("accountExpires", long.MaxValue.ToString(CultureInfo.InvariantCulture))));

            // Keeps only accounts whose expiry is at or after now, so accounts that have already
            // expired are not listed. With DaysNumber of 7, the window runs from now to now plus 7
            // days.
            innerFilter.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateLess("accountExpires", currFileTime)));
            // Upper bound of the window. Both bounds are FILETIME values taken from local
            // DateTime.Now, in the same units that accountExpires stores.
            innerFilter.Append(FilterBuilder.CreateLess("accountExpires", maxFutureFileTime));

            innerFilter.Append(")");

            gridView.SearchFilter = innerFilter.ToString();
        }

        /// <summary>
        /// Creates the options control, which gets displayed in the options panel.
        /// </summary>
        /// <returns>A newly created options control or null if there is no options.</returns>
        protected override Control CreateOptionsControl()
        {
            Control optionsControl = base.CreateOptionsControl();

            // The caption is set after base.CreateOptionsControl, which must have created
            // CaptionLabel and DaysNumberTextBox first.
            CaptionLabel.Text = ReportsEmbeddedStrings.AccountWillExpiredWithin + "&nbsp;";
            // Prefills the box with the default using invariant culture, so the text holds plain
            // digits.
            DaysNumberTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);

            return optionsControl;
        }
    }
}

namespace Daldalio.Adaxes.Web.UI.Reports
{
    using System;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;

    using Resources;

    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Web.Common.Controls.GridView;
    using Daldalio.Adaxes.Web.Reports;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    
    /// <summary>
    /// Provides methods for manipulating soon to expire user passwords report.
    /// </summary>
    public class SoonToExpireUserPasswordsReport : DaysNumberReport
    {
        /// <summary>
        /// Gets the description of this report.
        /// </summary>
        /// <value>The description.</value>
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.SoonToExpireUserPasswordsDescription;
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
                return ReportsEmbeddedStrings.SoonToExpireUserPasswords;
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
                return string.Format(CultureInfo.CurrentCulture, ReportsEmbeddedStrings.SoonToExpireUserPasswordsOptionsDescriptionTemplate, DaysNumber);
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
            
            // Unlike the account report, no static filter is set here. The builder is given the
            // search base, context, day count and size limit, and produces the filter
            // asynchronously.
            gridView.SearchFilterAsyncBuilder = new SoonToExpirePasswordUsersAsyncFilterBuilder(
                gridView.BaseObjectPath, 
                gridView.Context,
                this.DaysNumber,
                gridView.SizeLimit);
        }

        /// <summary>
        /// Creates the options control, which gets displayed in the options panel.
        /// </summary>
        /// <returns>A newly created options control or null if there is no options.</returns>
        protected override Control CreateOptionsControl()
        {
            // The base call creates CaptionLabel and DaysNumberTextBox, so it has to come before
            // they are touched.
            Control optionsControl = base.CreateOptionsControl();

            this.CaptionLabel.Text = ReportsEmbeddedStrings.UserPasswordsWillExpiredWithin + "&nbsp;";
            // Invariant culture keeps the default number free of culture-specific digit grouping.
            this.DaysNumberTextBox.Text = this.DefaultValue.ToString(CultureInfo.InvariantCulture);

            return optionsControl;
        }
    }
}

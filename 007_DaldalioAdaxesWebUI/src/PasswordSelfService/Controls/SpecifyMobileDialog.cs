using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;

using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    using Dialog = Daldalio.Adaxes.Web.UI.Common.Controls.Dialog;
    /// <summary>
    /// Represents a control that implements the logic of self-service dialog 
    /// box for Validation of Mobile task.
    /// </summary>
    public class SpecifyMobileDialog : Dialog, ISpecifyMobileDialog
    {
        private const string defaultCssClass = "pssSpecifyMobileDlg";
        private const string formViewCssClass = "pssSpecifyMobileDlg-formView";
        private const string pssContentPanelCssClass = "pssDlg-contentPnl";

        private DirectoryObjectFormView formView;

        /// <summary>
        /// Gets the <see cref="IDirectoryObjectFormView"/> object.
        /// </summary>
        /// <value>
        /// The <see cref="IDirectoryObjectFormView"/> instance that displays properties of the specified object in a form view.
        /// </value>
        public Daldalio.Adaxes.Web.ManageDirectory.Controls.IDirectoryObjectFormView FormView
        {
            get
            {
                // The form view is created in PopulateContentPanel, so child controls must exist
                // before the field is read; otherwise this returns null.
                EnsureChildControls();
                return formView;
            }
        }

        // Building CSS style class to apply for this control.
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override void PopulateContentPanel()
        {
            Title = PasswordSelfServiceStrings.SpecifyMobileDlgTitle;

            // The inner panel carries the self-service content style, keeping the prompt text and
            // form view apart from the dialog's own content panel.
            Panel contentPanel = new Panel();

            ContentPanel.Controls.Add(contentPanel);
            contentPanel.CssClass = pssContentPanelCssClass;

            contentPanel.Controls.Add(new LiteralControl(PasswordSelfServiceStrings.SpecifyMobileDlgText));
            
            // The fixed ID keeps the form view's naming container path stable across postbacks, so
            // its posted values and view state map back to it.
            formView = new DirectoryObjectFormView();
            formView.ID = "FV";
            contentPanel.Controls.Add(formView);
            formView.CssClass = formViewCssClass;
            // Footer and navigation links are hidden because the dialog supplies its own buttons.
            formView.DisplayFooter = false;
            formView.DisplayNavigationLinks = false;
        }


        protected override void UpdateValidationGroup()
        {
            // Refreshing validation group to connect with Form View.
            base.UpdateValidationGroup();
            
            // Runs after the base refresh so the form view's validators join the dialog's current
            // group; assumes PopulateContentPanel has already created the form view.
            formView.ValidatorValidationGroup = ValidationGroup;
        }
    }
}

/*
 * Builds a dialog whose content panel shows an HTML description above a directory object form
 * view, and passes the dialog's validation group down to the form's validators.
 * PopulateContentPanel creates both children. DescriptionHtml and FormView call
 * EnsureChildControls first and depend on it having populated the content panel, since their
 * fields are assigned nowhere else.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    using Dialog = Daldalio.Adaxes.Web.UI.Common.Controls.Dialog;
    public class SpecifyPropertyDialog : Dialog, ISpecifyPropertyDialog
    {
        #region Constants
        private const string defaultCssClass = "pssSpecifyPropertyDlg";
        private const string formViewCssClass = "pssSpecifyPropertyDlg-formView";
        private const string pssContentPanelCssClass = "pssDlg-contentPnl";
        #endregion Constants

        #region Controls

        private DirectoryObjectFormView formView;
        /// <summary>
        /// LiteralControl writes its Text verbatim, so DescriptionHtml is emitted as markup without
        /// encoding.
        /// </summary>
        private System.Web.UI.LiteralControl descriptionControl;
        
        #endregion Controls

        #region Public Properties

        public string DescriptionHtml
        {
            get
            {
                EnsureChildControls();
                return descriptionControl.Text;
            }
            set
            {
                EnsureChildControls();
                descriptionControl.Text = value;
            }
        }

        public IDirectoryObjectFormView FormView
        {
            get
            {
                EnsureChildControls();
                return formView;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Base classes come first, then "pssSpecifyPropertyDlg".
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        /// <summary>
        /// Wraps both children in one panel, so the content panel gets a single container carrying
        /// pssDlg-contentPnl, with the description rendered above the form.
        /// </summary>
        protected override void PopulateContentPanel()
        {
            Panel panel = new Panel();
            ContentPanel.Controls.Add(panel);
            panel.CssClass = pssContentPanelCssClass;

            descriptionControl = new System.Web.UI.LiteralControl();
            panel.Controls.Add(descriptionControl);

            formView = new DirectoryObjectFormView();
            formView.ID = "FV";
            panel.Controls.Add(formView);
            formView.CssClass = formViewCssClass;
            // The footer and navigation links are turned off, leaving only the form fields inside
            // the dialog.
            formView.DisplayFooter = false;
            formView.DisplayNavigationLinks = false;
        }

        #endregion Protected Methods
        /// <summary>
        /// After the base updates the group, the dialog's group is copied to the form view's
        /// validators so they validate in the same group as the dialog. formView must already exist
        /// when this runs.
        /// </summary>
        protected override void UpdateValidationGroup()
        {
            base.UpdateValidationGroup();

            this.formView.ValidatorValidationGroup = this.ValidationGroup;
        }

        /// <summary>
        /// The interface events forward to the inherited Control events, so subscribers through
        /// ISpecifyPropertyDialog receive the normal lifecycle events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }
    }
}

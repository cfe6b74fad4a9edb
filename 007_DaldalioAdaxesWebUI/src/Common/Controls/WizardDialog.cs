/*
 * Wizard dialog built on DialogBase that adds a title panel and a tab control to its content
 * panel. The title panel holds a bold page title and a description label. The tab control's pages
 * serve as the wizard's step pages, with its tabs panel turned off. Child controls are created
 * lazily, so each public accessor calls EnsureChildControls before returning one. Button captions
 * live in view state and are marked as client properties for the client-side component named in
 * the attributes, whose script comes from the referenced file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Text;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/WizardDialog.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.WizardDialog")]
    public class WizardDialog : DialogBase, IWizardDialog
    {
        /// <summary>
        /// BuildCssClass appends this after whatever classes the base produced.
        /// </summary>
        private const string DefaultCssClass = "wizardDlg";
        
        /// <summary>
        /// Class names that CreateChildControls assigns to each of the dialog's child controls.
        /// </summary>
        private const string wizardTabControlCssClass = "wizardTabControl";
        private const string titlePanelCssClass = "wizardTitlePanel";
        private const string pageTitleCssClass = "pageTitle";
        private const string pageDescriptionCssClass = "pageDescription";

        private TabControl wizardTabControl;
        private Panel titlePanel;
        private Label titleLabel;
        private Label descriptionLabel;

        /// <summary>
        /// Gets the collection of pages in all steps.
        /// </summary>
        public IList<ITabPage> StepPages
        {
            get
            {
                // This forces the children to exist, so wizardTabControl is never null here; the
                // steps are whatever the tab control's TabPages property holds.
                EnsureChildControls();
                return wizardTabControl.TabPages;
            }
        }

        [ClientPropertyName("backButtonText")]
        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        public string BackButtonText
        {
            // An unset caption reads as an empty string, which matches the DefaultValue attribute;
            // the other three captions follow the same pattern with their own keys.
            get { return ViewStateAccessor.GetValue("backButtonText", string.Empty); }
            set { ViewStateAccessor.SetValue("backButtonText", value); }
        }

        [ClientPropertyName("nextButtonText")]
        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        public string NextButtonText
        {
            get { return ViewStateAccessor.GetValue("nextButtonText", string.Empty); }
            set { ViewStateAccessor.SetValue("nextButtonText", value); }
        }

        [ClientPropertyName("finishButtonText")]
        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        public string FinishButtonText
        {
            get { return ViewStateAccessor.GetValue("finishButtonText", string.Empty); }
            set { ViewStateAccessor.SetValue("finishButtonText", value); }
        }

        [ClientPropertyName("cancelButtonText")]
        [Localizable(true)]
        [DefaultValue("")]
        [ClientProperty]
        public string CancelButtonText
        {
            get { return ViewStateAccessor.GetValue("cancelButtonText", string.Empty); }
            set { ViewStateAccessor.SetValue("cancelButtonText", value); }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The title panel is added to ContentPanel before the tab control, so it renders above
            // the step pages.
            titlePanel = new Panel();
            this.ContentPanel.Controls.Add(titlePanel);
            titlePanel.CssClass = titlePanelCssClass;

            titleLabel = new Label();
            titlePanel.Controls.Add(titleLabel);
            // Inline styles make the title a bold line of its own even when no rule for pageTitle
            // is loaded.
            titleLabel.Style.Add(HtmlTextWriterStyle.Display, "block");
            titleLabel.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
            titleLabel.CssClass = pageTitleCssClass;
            
            descriptionLabel = new Label();
            titlePanel.Controls.Add(descriptionLabel);
            descriptionLabel.Style.Add(HtmlTextWriterStyle.Display, "block");
            descriptionLabel.CssClass = pageDescriptionCssClass;

            wizardTabControl = new TabControl();
            this.ContentPanel.Controls.Add(wizardTabControl);
            wizardTabControl.ShowTabsPanel = false;
            wizardTabControl.CssClass = wizardTabControlCssClass;
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            // The guard runs before the base call, so a null builder fails here with a named
            // argument.
            if (cssClassBuilder == null)
            {
                throw new System.ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        public Panel TitlePanel
        {
            get
            {
                // As with the other accessors, callers get the created child rather than null even
                // before CreateChildControls would normally run.
                this.EnsureChildControls();

                return titlePanel;
            }
        }

        public Label TitleLabel
        {
            get
            {
                this.EnsureChildControls();

                return titleLabel;
            }
        }

        public Label DescriptionLabel
        {
            get
            {
                this.EnsureChildControls();

                return descriptionLabel;
            }
        }
    }
}

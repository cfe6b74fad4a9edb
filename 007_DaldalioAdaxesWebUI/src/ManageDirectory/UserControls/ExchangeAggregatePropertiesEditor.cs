/*
 * Hosts a tabbed Exchange property editor for one or more directory objects, which the presenter
 * from CreatePresenter drives through the _IExchangeAggregatePropertiesEditor interface. OnInit
 * builds eleven sections, each wrapping a parameters editor, into SectionsPnl and the keyed
 * sections map, then hands them to the navigation menu. The presenter reaches the sections, the
 * Save and Cancel buttons and the target objects through that interface. It switches the view
 * between the editing form, the pending-operation panel and the results viewer. SetTargetObject
 * has to be called before localization runs, because the title code reads TargetObjects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
using FormButton = Daldalio.Adaxes.Web.Common.Controls.IButton;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    public class ExchangeAggregatePropertiesEditor : ViewUserControlBase, 
        ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditor, IExchangeAggregatePropertiesEditor
    {
        private ReadOnlyCollection<DirectoryObjectInfo> targetObjects;
        private ExchangePropertiesElement configurationParameters;

        protected Localize TitleLocalize;
        protected UI.Common.Controls.Panel FormPnl;
        protected DirectoryObjectSectionNavigationMenu NavMenu;
        protected UI.Common.Controls.Panel SectionsPnl;
        protected UI.Common.Controls.Panel ExPropertiesBottom;
        protected UI.Common.Controls.Button OkBtn;
        protected UI.Common.Controls.Button CancelBtn;
        protected UI.Common.Controls.FormSubmitComponent FSubmitComponent;
        protected FormButtonsQuickPanelExtender QPanelExtender;
        protected UI.Common.Controls.PendingOperationPanel POPanel;
        protected UI.Common.Controls.OperationInfoViewer ResultViewer;

        /// <summary>
        /// Keyed by property page so the presenter can look up a section by page through the
        /// Sections property; Dictionary.Add in AddSection throws if the same page is added twice.
        /// </summary>
        private Dictionary<ExchangePropertyPage, ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditorSection> sections =
            new Dictionary<ExchangePropertyPage, ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditorSection>();

        public int PendingOperationId
        {
            get { return POPanel.PendingOperationId; }
            set { POPanel.PendingOperationId = value; }
        }

        public ReadOnlyCollection<DirectoryObjectInfo> TargetObjects
        {
            get { return targetObjects; }
        }

        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            // do nothing
        }

        /// <summary>
        /// Only the pending panel stays visible; the form and any earlier results are hidden.
        /// </summary>
        public void DisplayPendingOperationPanel(string operationStatusText)
        {
            FormPnl.Visible = false;

            POPanel.Visible = true;
            POPanel.PendingOperationStatusText = operationStatusText;

            ResultViewer.Visible = false;
        }

        /// <summary>
        /// Shows only the results viewer and binds the given operations to it; the form and the
        /// pending panel are hidden.
        /// </summary>
        public void DisplayOperationResults(IList<OperationInfo> operations)
        {
            if (operations == null)
            {
                throw new ArgumentNullException("operations");
            }

            FormPnl.Visible = false;

            POPanel.Visible = false;

            ResultViewer.Visible = true;
            ResultViewer.DataSource = operations;
            ResultViewer.DataBind();
        }

        public void SetTargetObject(IList<DirectoryObjectInfo> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // ReadOnlyCollection wraps the given list rather than copying it, so later changes to
            // that list show through TargetObjects.
            targetObjects = new ReadOnlyCollection<DirectoryObjectInfo>(value);
        }

        public ExchangePropertiesElement ConfigurationParameters
        {
            get
            {
                return configurationParameters;
            }
            set
            {
                configurationParameters = value;
            }
        }

        /// <summary>
        /// Gets or sets the confirmation question string displayed when Save button is pressed.
        /// </summary>
        public string Confirmation
        {
            get { return OkBtn.Confirmation; }
            set { OkBtn.Confirmation = value; }
        }

        IDictionary<ExchangePropertyPage, ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditorSection> ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditor.Sections
        {
            get { return sections; }
        }

        Web.Common.Controls.IButton ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditor.SaveButton
        {
            get { return OkBtn; }
        }

        Web.Common.Controls.IButton ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditor.CancelButton
        {
            get { return CancelBtn; }
        }

        /// <summary>
        /// Sections are created and filled with their editors before base.OnInit runs, and the menu
        /// is given the finished set only after that call, so it lists all eleven sections in the
        /// order they were added.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            AddSection(ExchangePropertyPage.General, global::Resources.ManageDirectoryStrings.General, new GeneralExchangeParametersEditor());
            AddSection(ExchangePropertyPage.DeliveryManagement, global::Resources.ManageDirectoryStrings.DeliveryManagement, new DeliveryManagementExchangeParametersEditor());
            AddSection(ExchangePropertyPage.MessageApproval, global::Resources.ManageDirectoryStrings.MessageApproval, new MessageApprovalExchangeParametersEditor());
            AddSection(ExchangePropertyPage.MailboxUsage, global::Resources.ManageDirectoryStrings.MailboxUsage, new MailboxUsageExchangeParametersEditor());
            AddSection(ExchangePropertyPage.EmailAddresses, global::Resources.ManageDirectoryStrings.EMailAddresses, new EmailAddressesExchangeParametersEditor());
            AddSection(ExchangePropertyPage.MailFlowSettings, global::Resources.ManageDirectoryStrings.MailFlowSettings, new MailFlowSettingsExchangeParametersEditor());
            AddSection(ExchangePropertyPage.MailboxFeatures, global::Resources.ManageDirectoryStrings.MailboxFeatures, new MailboxFeaturesExchangeParametersEditor());
            AddSection(ExchangePropertyPage.MailTip, global::Resources.ManageDirectoryStrings.MailTip, new MailTipExchangeParametersEditor());
            AddSection(ExchangePropertyPage.CalendarSettings, global::Resources.ManageDirectoryStrings.CalendarSettings, new CalendarSettingsExchangeParametersEditor());
            AddSection(ExchangePropertyPage.Delegation, global::Resources.ManageDirectoryStrings.Delegation, new DelegationExchangeParametersEditor());
            AddSection(ExchangePropertyPage.AutomaticReplies, global::Resources.ManageDirectoryStrings.AutomaticReplies, new AutomaticRepliesExchangeParametersEditor());

            base.OnInit(e);

            this.NavMenu.SetSections(this.sections.Values);
        }

        protected override IPresenter CreatePresenter()
        {
            return new ExchangeAggregatePropertiesEditorPresenter(this);
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            // With exactly one target the title gets that object's name, for example " - Sales"
            // appended for an object named Sales; with several targets TitleLocalize keeps its
            // existing text.
            if (TargetObjects.Count == 1)
            {
                TitleLocalize.Text = global::Resources.ManageDirectoryStrings.ExchangeProperties + " - " + TargetObjects[0].Name;
            }

            // Page.Title copies the label in both cases, so the browser title matches the heading.
            Page.Title = TitleLocalize.Text;
        }

        /// <summary>
        /// Puts a new section into SectionsPnl before setting its editor, then gives it its title,
        /// a shared validation group and anchors to the top and bottom of the form.
        /// </summary>
        private void AddSection(ExchangePropertyPage key, String title, ExchangeParametersEditor editor)
        {
            var section = new ExchangeAggregatePropertiesEditorSection();

            SectionsPnl.Controls.Add(section);

            section.Title = title;
            section.ParametersEditor = editor;
            // Every editor gets the same group, so one validation pass covers all sections
            // together.
            section.ParametersEditor.ExchangeValidationGroup = "EditExchPropertieForm";

            
            section.TopLinkAnchor = "ExPropertiesTop";
            section.BottomLinkAnchor = "ExPropertiesBottom";
            sections.Add(key, section);
        }

        /// <summary>
        /// Adds an inner content panel to the standard section pane and holds one parameters editor
        /// in it, exposing that editor to the presenter as IExchangeParametersEditor.
        /// </summary>
        private class ExchangeAggregatePropertiesEditorSection : DirectoryObjectSection, ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditorSection
        {
            Web.ManageDirectory.Controls.Exchange.IExchangeParametersEditor ExchangeAggregatePropertiesEditorPresenter._IExchangeAggregatePropertiesEditorSection.ParametersEditor
            {
                get { return ParametersEditor; }
            }

            protected override void PopulateSectionPane()
            {
                base.PopulateSectionPane();

                var panel = new UI.Common.Controls.Panel();
                SectionPane.Controls.Add(panel);

                panel.CssClass = "pane-content";
                // Kept so the ParametersEditor setter can put the editor into this inner panel
                // instead of straight into SectionPane.
                contentPanel = panel;
            }

            private UI.Common.Controls.Panel contentPanel;

            private ExchangeParametersEditor parametersEditor;

            public ExchangeParametersEditor ParametersEditor
            {
                get { return parametersEditor; }
                set
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    // contentPanel is assigned only in PopulateSectionPane, so the setter relies
                    // on EnsureChildControls having built the pane before the panel is used.
                    EnsureChildControls();

                    // Replacing an editor removes the old one first, so the panel never holds more
                    // than one editor.
                    if (parametersEditor != null)
                    {
                        contentPanel.Controls.Remove(parametersEditor);
                        parametersEditor = null;
                    }

                    value.ID = "E";

                    contentPanel.Controls.Add(value);
                    parametersEditor = value;
                }
            }

        }
    }
}

/*
 * Lets the user pick one home-page action from radio buttons in a flow panel, each tagged with a
 * HomePageActionType member. Some actions also have a companion input: an object type, an Exchange
 * recipient type, a custom command, or a URL with a new-window option. The constructor builds the
 * controls and fills the lists from the wizard. UpdateData(false) then loads the wizard's current
 * choice into the controls, and UpdateData(true), also reached through OnNextPage, writes the
 * choice back and resets the wizard's per-action settings when it changed. ValidateData refuses
 * the page while the chosen action lacks a required input.
 */
using System;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Linq;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal partial class SelectActionPage : WizardPageBase
    {
        /// <summary>
        /// Shared wizard state; SetDataToControls reads from it and GetDataFromControls writes to
        /// it.
        /// </summary>
        private IHomePageActionWizard wizard;

        /// <summary>
        /// Assigned inside InitializeComponent, so Title, Subtitle and ValidateData depend on the
        /// constructor having run it.
        /// </summary>
        private ComponentResourceManager resources;

        /// <summary>
        /// Set by GetDataFromControls when the chosen action or its parameter differs from what the
        /// wizard held; the initial true is replaced on the first read-back.
        /// </summary>
        private bool isWizardDirty;

        /// <summary>
        /// Object type names are compared ignoring case, so a switch from "User" to "user" does not
        /// count as a change.
        /// </summary>
        private readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        public SelectActionPage(IHomePageActionWizard wizard)
        {
            // InitializeComponent must come first because it creates the controls and resources
            // that InitializeControls fills; the wizard must be stored before InitializeControls
            // reads its service and commands.
            InitializeComponent();

            this.wizard = wizard;
            InitializeControls();
        }

        /// <summary>
        /// Every radio button's Click is routed here, so the companion inputs follow the selection.
        /// </summary>
        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void InitializeControls()
        {
            SubscribeToActionTypeChange();

            // The schema may be null, as UpdateControls also checks; it is passed as is to the
            // four object type lists and the URL box.
            var schema = wizard.AdmService.GetSchemaOrDefault();

            createNewComboBox.Initialize(wizard.ConfigurationType, schema);
            modifyComboBox.Initialize(wizard.ConfigurationType, schema);
            copyComboBox.Initialize(wizard.ConfigurationType, schema);
            viewObjectsComboBox.Initialize(wizard.ConfigurationType, schema);

            // Each object type list starts on "user"; SetDataToControls later overwrites only the
            // list that belongs to the stored action.
            createNewComboBox.SelectedObjectType = "user";
            modifyComboBox.SelectedObjectType = "user";
            copyComboBox.SelectedObjectType = "user";
            viewObjectsComboBox.SelectedObjectType = "user";

            // Commands are listed in the wizard's order, keyed by Id; SelectCustomCommand matches
            // against these keys.
            foreach (CustomCommandInfo info in wizard.CustomCommands)
            {
                var item = new ComboBoxItem(info.Id, info.Name);
                customCommandComboBox.Items.Add(item);
            }

            InitEditExchangePropertiesComboBox();
            // Writes the preselected recipient type back to the wizard so it holds a listed value
            // before the user picks; with an empty list this is default(RecipientType).
            wizard.ExchangePropRecipentType = GetCurrentExchangeProps(editExchangePropertiesComboBox.SelectedItem);

            linkToURLTextBox.ConfigureAsSingleLine(schema, wizard.GetValRefObjectTypes());

            isWizardDirty = true;
        }

        /// <summary>
        /// Fills the recipient list with every RecipientType value under its localized name and
        /// preselects the wizard's current type.
        /// </summary>
        private void InitEditExchangePropertiesComboBox()
        {
            var comboBox = editExchangePropertiesComboBox;
            var values = (RecipientType[])Enum.GetValues(typeof(RecipientType));
            foreach (var value in values)
            {
                var name = value.ToLocalizedString();
                var item = new ComboBoxItem(value, name);
                comboBox.Items.Add(item);
            }

            if (comboBox.Items.Count < 1)
            {
                return;
            }

            // A match at index 0 and no match (-1) both end with the first item selected.
            var index = comboBox.Items.IndexOf(wizard.ExchangePropRecipentType);
            if (index > 0)
            {
                comboBox.SelectedIndex = index;
            }
            else
            {
                comboBox.SelectedIndex = 0;
            }
        }

        private void SubscribeToActionTypeChange()
        {
            // Only direct children of the flow panel are scanned; the type test skips the check
            // box, text box and combo boxes.
            foreach (Control control in flowPanel.Controls)
            {
                var radio = control as RadioButton;
                if (radio != null)
                {
                    radio.Click += updateControlsEvent;
                }
            }
        }

        private void UpdateControls()
        {
            // When adding, the custom command choice is offered only if a schema is available, and
            // the wizard shows Next.
            if (wizard.Mode == WizardMode.Add)
            {
                customCommandRadioButton.Enabled = wizard.AdmService.GetSchemaOrDefault() != null;
                wizard.SetWizardButtons((int)(WizardButtons.Next));
            }
            else
            {
                // In any other mode every input in the panel is disabled and only the URL radio is
                // re-enabled; the assignments below still run afterwards, so the companion input
                // of the checked radio ends up enabled.
                foreach (Control control in flowPanel.Controls)
                {
                    control.Enabled = false;
                }
                linkToURLRadioButton.Enabled = true;
            }

            // Each companion input is usable only while its radio is checked; for example,
            // checking modifyRadioButton enables modifyComboBox and leaves the other lists
            // disabled.
            createNewComboBox.Enabled = createNewRadioButton.Checked;
            modifyComboBox.Enabled = modifyRadioButton.Checked;
            copyComboBox.Enabled = copyRadioButton.Checked;
            viewObjectsComboBox.Enabled = viewObjectsRadioButton.Checked;
            editExchangePropertiesComboBox.Enabled = editExchangePropertiesRadioButton.Checked;
            customCommandComboBox.Enabled = customCommandRadioButton.Checked;
            linkToURLTextBox.Enabled = linkToURLRadioButton.Checked;
            openInNewWindowCheckBox.Enabled = linkToURLRadioButton.Checked;
        }

        /// <summary>
        /// Returns the Tag of the first checked radio in panel order and falls back to CreateNew
        /// when none is checked. Every radio button in the panel must carry a HomePageActionType
        /// Tag, or the cast throws.
        /// </summary>
        private HomePageActionType GetSelectedActionType()
        {
            foreach (Control control in flowPanel.Controls)
            {
                var radio = control as RadioButton;
                if ((radio != null) && radio.Checked)
                {
                    return (HomePageActionType)radio.Tag;
                }
            }

            return HomePageActionType.CreateNew;
        }

        /// <summary>
        /// Checks the radio whose Tag equals actionType and unchecks the rest; if no Tag matches,
        /// none stays checked and GetSelectedActionType later reports CreateNew.
        /// </summary>
        private void SelectActionType(HomePageActionType actionType)
        {
            foreach (Control control in flowPanel.Controls)
            {
                var radio = control as RadioButton;
                if (radio != null)
                {
                    radio.Checked = ((HomePageActionType)radio.Tag == actionType);
                }
            }
        }
        
        /// <summary>
        /// Selects the wizard's stored command, or clears the selection when the stored id is
        /// Guid.Empty.
        /// </summary>
        private void SelectCustomCommand()
        {
            if (wizard.CustomCommandId == Guid.Empty)
            {
                customCommandComboBox.SelectedIndex = -1;
                return;
            }

            int selectedIndex = -1;
            for (int i = 0; i < customCommandComboBox.Items.Count; i++)
            {
                var commandId = GetCustomCommandId(customCommandComboBox.Items[i]);
                if (commandId == wizard.CustomCommandId)
                {
                    selectedIndex = i;
                    break;
                }
            }

            // The stored command is not among the listed ones, so an item labelled with its id
            // string is appended and selected, which keeps the id through a later read-back.
            if (selectedIndex == -1)
            {
                var customCommandComboBoxItem = new ComboBoxItem(wizard.CustomCommandId, wizard.CustomCommandId.ToString());
                selectedIndex = customCommandComboBox.Items.Add(customCommandComboBoxItem);
            }

            customCommandComboBox.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Reads a command id from an item whose Tag is a Guid or a Guid string; anything else
        /// gives Guid.Empty. For example, Tag "abc" throws FormatException and yields Guid.Empty.
        /// </summary>
        private static Guid GetCustomCommandId(object item)
        {
            var comboBoxItem = item as ComboBoxItem;
            if (comboBoxItem == null)
            {
                return Guid.Empty;
            }

            if (comboBoxItem.Tag is Guid)
            {
                return (Guid)comboBoxItem.Tag;
            }

            var commandGuidString = comboBoxItem.Tag as string;
            if (string.IsNullOrEmpty(commandGuidString))
            {
                return Guid.Empty;
            }

            try
            {
                return new Guid(commandGuidString);
            }
            catch (FormatException)
            {
                return Guid.Empty;
            }
        }
        #region WizardPageBase Members

        public override String Title
        {
            get { return resources.GetString("title"); }
        }

        public override String Subtitle
        {
            get { return resources.GetString("subtitle"); }
        }

        /// <summary>
        /// When fromControls is true, the control state is written into the wizard; when false, the
        /// wizard state is loaded into the controls.
        /// </summary>
        public override void UpdateData(Boolean fromControls)
        {
            if (fromControls)
            {
                GetDataFromControls();
            }
            else
            {
                SetDataToControls();
            }
        }

        /// <summary>
        /// Checks the stored action's radio, fills only that action's companion input, then
        /// refreshes which controls are enabled.
        /// </summary>
        private void SetDataToControls()
        {
            SelectActionType(wizard.ActionType);

            switch (wizard.ActionType)
            {
                case HomePageActionType.CreateNew:
                    createNewComboBox.SelectedObjectType = wizard.ActionObjectType;
                    break;

                case HomePageActionType.Modify:
                    modifyComboBox.SelectedObjectType = wizard.ActionObjectType;
                    break;

                case HomePageActionType.Copy:
                    copyComboBox.SelectedObjectType = wizard.ActionObjectType;
                    break;

                case HomePageActionType.ViewObjects:
                    viewObjectsComboBox.SelectedObjectType = wizard.ActionObjectType;
                    break;

                case HomePageActionType.ModifyExchangeProperties:
                    SelectExchangeProps();
                    break;
                
                case HomePageActionType.CustomCommand:
                    SelectCustomCommand();
                    break;

                case HomePageActionType.LinkToURL:
                    linkToURLTextBox.Text = wizard.LinkToURL;
                    openInNewWindowCheckBox.Checked = wizard.OpenInNewWindow;
                    break;
                
                case HomePageActionType.EditO365Properties:
                    break;

                // Actions without a companion input clear the wizard's object type;
                // EditO365Properties and LinkToURL have their own cases, so they keep it.
                default:
                    wizard.ActionObjectType = string.Empty;
                    break;
            }

            UpdateControls();
        }

        /// <summary>
        /// Stores the selected action and its parameter in the wizard and tracks whether anything
        /// changed.
        /// </summary>
        private void GetDataFromControls()
        {
            var actionType = GetSelectedActionType();
            // The dirty flag starts from the action type alone, and each case below can only add
            // to it.
            isWizardDirty = (actionType != wizard.ActionType);
            wizard.ActionType = actionType;
            string actionObjType;
            RecipientType recepientType;
            Guid ccId;
            switch (actionType)
            {
                case HomePageActionType.CreateNew:
                    actionObjType = createNewComboBox.SelectedObjectType;
                    isWizardDirty |= !cmp.Equals(actionObjType, wizard.ActionObjectType);
                    wizard.ActionObjectType = actionObjType;
                    break;

                case HomePageActionType.Modify:
                    actionObjType = modifyComboBox.SelectedObjectType;
                    isWizardDirty |= !cmp.Equals(actionObjType, wizard.ActionObjectType);
                    wizard.ActionObjectType = actionObjType;
                    break;

                case HomePageActionType.Copy:
                    actionObjType = copyComboBox.SelectedObjectType;
                    isWizardDirty |= !cmp.Equals(actionObjType, wizard.ActionObjectType);
                    wizard.ActionObjectType = actionObjType;
                    break;

                case HomePageActionType.ViewObjects:
                    actionObjType = viewObjectsComboBox.SelectedObjectType;
                    isWizardDirty |= !cmp.Equals(actionObjType, wizard.ActionObjectType);
                    wizard.ActionObjectType = actionObjType;
                    break;

                case HomePageActionType.ModifyExchangeProperties:
                    recepientType = GetCurrentExchangeProps(editExchangePropertiesComboBox.SelectedItem);
                    isWizardDirty |= !(wizard.ExchangePropRecipentType == recepientType);
                    wizard.ExchangePropRecipentType = recepientType;
                    break;
                
                case HomePageActionType.CustomCommand:
                    ccId = GetCustomCommandId(customCommandComboBox.SelectedItem);
                    isWizardDirty |= (ccId != wizard.CustomCommandId);
                    wizard.CustomCommandId = ccId;
                    // Called after the new command id is stored, so any lookup the wizard makes
                    // sees that id.
                    wizard.ActionObjectType = wizard.GetCustomCommandObjectType();
                    break;

                // Editing the URL or the window option never marks the wizard dirty; only
                // switching to or from this action does.
                case HomePageActionType.LinkToURL:
                    wizard.LinkToURL = linkToURLTextBox.Text;
                    wizard.OpenInNewWindow = openInNewWindowCheckBox.Checked;
                    break;
                
                case HomePageActionType.EditO365Properties:
                    break;

                default:
                    wizard.ActionObjectType = string.Empty;
                    break;
            }

            // The reset comes after the new values are stored in the wizard.
            if (isWizardDirty)
            {
                wizard.ResetActionSettings();
            }
        }

        /// <summary>
        /// Selects the first item whose recipient type equals the wizard's; if none matches, the
        /// selection made by InitEditExchangePropertiesComboBox stays.
        /// </summary>
        private void SelectExchangeProps()
        {
            var current = wizard.ExchangePropRecipentType;
            var props = editExchangePropertiesComboBox.Items.Cast<object>()
                .Select(item => new {item, prop = GetCurrentExchangeProps(item)})
                .Where(a => current == a.prop)
                .Select(a => a.item);
            foreach (var prop in props)
            {
                editExchangePropertiesComboBox.SelectedItem = prop;
                break;
            }
        }

        /// <summary>
        /// A null item, an object that is not a ComboBoxItem, or a Tag of another type gives
        /// default(RecipientType).
        /// </summary>
        private static RecipientType GetCurrentExchangeProps(object selectedItem)
        {
            var item = selectedItem as ComboBoxItem;
            if (item == null)
            {
                return default(RecipientType);
            }

            if (item.Tag is RecipientType)
            {
                return (RecipientType)item.Tag;
            }
            return default(RecipientType);
        }

        /// <summary>
        /// Returns false on the first missing or invalid input of the chosen action and shows an
        /// error balloon there; actions without required input always pass.
        /// </summary>
        public override Boolean ValidateData()
        {
            if (customCommandRadioButton.Checked && (customCommandComboBox.SelectedItem == null))
            {
                BalloonHelper.ShowBalloon(
                    customCommandComboBox, components, ToolTipIcon.Error,
                    Strings.UnspecifiedParameter, resources.GetString("unspecifiedCustomCommand.Message"));
                return false;
            }

            if (linkToURLRadioButton.Checked)
            {
                // Whitespace-only text counts as empty.
                if (string.IsNullOrEmpty(linkToURLTextBox.Text.Trim()))
                {
                    BalloonHelper.ShowBalloon(
                        linkToURLTextBox, components, ToolTipIcon.Error,
                        Strings.UnspecifiedParameter, resources.GetString("unspecifiedLinkURL.Message"));
                    return false;
                }

                // A position of -1 means every value reference parsed; otherwise the balloon
                // points at that position in the inner edit box.
                int index = linkToURLTextBox.GetFirstValueRefErrorPos();
                if (index > -1)
                {
                    BalloonHelper.ShowBalloon(
                        linkToURLTextBox.EditBox, components, ToolTipIcon.Error,
                        Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, index);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the page's choices into the wizard before the next page is shown; validation is
        /// left to ValidateData.
        /// </summary>
        public override void OnNextPage(CancelEventArgs e)
        {
            UpdateData(true);
        }
        #endregion
    }
}

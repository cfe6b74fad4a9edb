/*
 * Lets the user pick one home-page action from a column of radio buttons and its extra parameter:
 * an object type, a custom command or a URL with a new-window option. Each radio button's Tag
 * holds its HomePageActionType, so the selection is read and restored by scanning flowPanel's
 * controls. UpdateData copies values between the controls and the shared wizard object in either
 * direction. UpdateControls enables only the parameter control of the checked action and locks the
 * list outside Add mode. ValidateData blocks moving on while a chosen custom command or URL is
 * missing.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Resources=Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    /// <summary>
    /// Wizard page for selecting action type
    /// and specifying additional parameters.
    /// </summary>
    internal class SelectActionPage : WizardPageBase 
    {
        /// <summary>
        /// Shared wizard state that this page reads from and writes back to; it is also the source
        /// of the configuration type and the custom command list.
        /// </summary>
        private IHomePageActionWizard wizard;
        /// <summary>
        /// Created in InitializeComponent; Title, Subtitle and validation messages read their
        /// strings from it.
        /// </summary>
        private ComponentResourceManager resources;
        private IContainer components;
        private FlowLayoutPanel flowPanel;
        private RadioButton createNewRadioButton;
        private ObjectTypeComboBox createNewComboBox;
        private RadioButton modifyRadioButton;
        private ObjectTypeComboBox modifyComboBox;
        private RadioButton copyRadioButton;
        private ObjectTypeComboBox copyComboBox;
        private ObjectTypeComboBox viewObjectsComboBox;
        private RadioButton resetPasswordRadioButton;
        private RadioButton changePasswordRadioButton;
        private RadioButton enableAccountRadioButton;
        private RadioButton disableAccountRadioButton;
        private RadioButton unlockAccountRadioButton;
        private RadioButton moveRadioButton;
        private RadioButton addToGroupRadioButton;
        private RadioButton removeFromGroupRadioButton;
        private RadioButton manageGroupMembershipRadioButton;
        private RadioButton deleteRadioButton;
        private RadioButton createExchangeMailboxRadioButton;
        private RadioButton viewObjectsRadioButton;
        private RadioButton sendSmsRadioButton;
        private RadioButton customCommandRadioButton;
        private RadioButton linkToURLRadioButton;
        private TextBox linkToURLTextBox;
        private CheckBox openInNewWindowCheckBox;
        private ComboBox customCommandComboBox;

        public SelectActionPage(IHomePageActionWizard wizard)
        {
            // InitializeComponent must run first to create the controls, and wizard must be
            // assigned before InitializeControls, which reads it.
            InitializeComponent();
            this.wizard = wizard;
            InitializeControls();
        }

        /// <summary>
        /// Gets the title for this page.
        /// </summary>
        public override string Title
        {
            get { return resources.GetString("title"); }
        }

        /// <summary>
        /// Gets the subtitle for this page.
        /// </summary>
        public override string Subtitle
        {
            get { return resources.GetString("subtitle"); }
        }


        /// <summary>
        /// When fromControls is true, the controls are copied into the wizard; otherwise the
        /// wizard's values are pushed into the controls.
        /// </summary>
        public override void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                wizard.ActionType = GetSelectedActionType();
                wizard.CreateActionObjectType = createNewComboBox.SelectedObjectType;
                wizard.ModifyActionObjectType = modifyComboBox.SelectedObjectType;
                wizard.CopyActionObjectType = copyComboBox.SelectedObjectType;
                wizard.ViewActionObjectType = viewObjectsComboBox.SelectedObjectType;
                // With no item selected, SelectedItem is null and the stored id becomes
                // Guid.Empty.
                wizard.CustomCommandId = GetCustomCommandId(customCommandComboBox.SelectedItem);
                wizard.LinkToURL = linkToURLTextBox.Text;
                wizard.OpenInNewWindow = openInNewWindowCheckBox.Checked;
            }
            else
            {
                // Setting Checked in code does not raise Click, so the handlers never fire here;
                // UpdateControls is called explicitly at the end instead.
                SelectActionType(wizard.ActionType);
                createNewComboBox.SelectedObjectType = wizard.CreateActionObjectType;
                modifyComboBox.SelectedObjectType = wizard.ModifyActionObjectType;
                copyComboBox.SelectedObjectType = wizard.CopyActionObjectType;
                viewObjectsComboBox.SelectedObjectType = wizard.ViewActionObjectType;
                // Expects the combo to already hold the items added in InitializeControls.
                SelectCustomCommand();
                linkToURLTextBox.Text = wizard.LinkToURL;
                openInNewWindowCheckBox.Checked = wizard.OpenInNewWindow;
                UpdateControls();
            }
            
        }

        /// <summary>
        /// Stops at the first failure, shows a balloon on the offending control and returns false.
        /// </summary>
        public override bool ValidateData()
        {
            if (customCommandRadioButton.Checked &&
                customCommandComboBox.SelectedItem == null)
            {
                BalloonHelper.ShowBalloon(customCommandComboBox, ToolTipIcon.Error, 
                    Resources.UnspecifiedParameter, resources.GetString("unspecifiedCustomCommand.Message"));
                return false;
            }

            // Input is trimmed, so a URL of only spaces such as "   " also fails.
            if (linkToURLRadioButton.Checked &&
                String.IsNullOrEmpty(linkToURLTextBox.Text.Trim()))
            {
                BalloonHelper.ShowBalloon(linkToURLTextBox, ToolTipIcon.Error,
                    Resources.UnspecifiedParameter, resources.GetString("unspecifiedLinkURL.Message"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only saves the controls into the wizard and never sets e.Cancel.
        /// </summary>
        public override void OnNextPage(System.ComponentModel.CancelEventArgs e)
        {
            UpdateData(true);
        }

        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void InitializeControls()
        {
            // Only radio buttons that are direct children of flowPanel get the handler.
            SubscribeToActionTypeChange();

            createNewComboBox.Initialize(wizard.ConfigurationType);
            modifyComboBox.Initialize(wizard.ConfigurationType);
            copyComboBox.Initialize(wizard.ConfigurationType);
            viewObjectsComboBox.Initialize(wizard.ConfigurationType);

            // GetCustomCommandId later reads each item's Tag as a string and parses it as a Guid.
            foreach (CustomCommandInfo cmd in wizard.CustomCommands)
            {
                ComboBoxItem item = new ComboBoxItem(cmd.Id, cmd.Name);
                customCommandComboBox.Items.Add(item);
            }
        }

        private void SubscribeToActionTypeChange()
        {
            foreach (Control control in flowPanel.Controls)
            {
               RadioButton radio = control as RadioButton;
                if (radio != null)
                {
                    radio.Click+=updateControlsEvent;
                }
            }
        }

        /// <summary>
        /// In Add mode the custom command option is usable only when wizard.Schema is set. In any
        /// other mode every flowPanel control is disabled except the URL option, but the lines
        /// below still re-enable the parameter control of the checked action.
        /// </summary>
        private void UpdateControls()
        {

            if (wizard.Mode == WizardMode.Add)
            {
                customCommandRadioButton.Enabled = (wizard.Schema != null);
                wizard.SetWizardButtons(WizardButtons.Next | WizardButtons.Cancel);
            }
            else
            {
                foreach (Control control in flowPanel.Controls)
                {
                    control.Enabled = false;
                }
                linkToURLRadioButton.Enabled = true;
            }

            createNewComboBox.Enabled = createNewRadioButton.Checked;
            modifyComboBox.Enabled = modifyRadioButton.Checked;
            copyComboBox.Enabled = copyRadioButton.Checked;
            viewObjectsComboBox.Enabled = viewObjectsRadioButton.Checked;
            customCommandComboBox.Enabled = customCommandRadioButton.Checked;
            linkToURLTextBox.Enabled = linkToURLRadioButton.Checked;
            openInNewWindowCheckBox.Enabled = linkToURLRadioButton.Checked;            
            
        }

        /// <summary>
        /// Returns the Tag of the first checked radio button in flowPanel order, and CreateNew when
        /// none is checked.
        /// </summary>
        private HomePageActionType GetSelectedActionType()
        {
            foreach (Control control in flowPanel.Controls)
            {
                RadioButton radio = control as RadioButton;
                if (radio != null && radio.Checked)
                {
                    return (HomePageActionType) radio.Tag;
                }
            }
            return HomePageActionType.CreateNew;
        }

        /// <summary>
        /// If no radio button carries actionType, the current selection is left unchanged.
        /// </summary>
        private void SelectActionType(HomePageActionType actionType)
        {
            foreach (Control control in flowPanel.Controls)
            {
                RadioButton radio = control as RadioButton;
                if (radio != null && (HomePageActionType) radio.Tag == actionType)
                {
                    radio.Checked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// An empty id clears the selection. Otherwise the items are searched linearly, and if the
        /// id is not among them, an item is built from its string form and selected so the stored
        /// value is kept.
        /// </summary>
        private void SelectCustomCommand()
        {
            if (wizard.CustomCommandId == Guid.Empty)
            {
                customCommandComboBox.SelectedIndex = -1;
            }
            else
            {
                int index = -1;
                for (int i = 0; i < customCommandComboBox.Items.Count; i++)
                {
                    Guid id = GetCustomCommandId(customCommandComboBox.Items[i]);
                    if (id == wizard.CustomCommandId)
                    {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    ComboBoxItem item = new ComboBoxItem(
                        wizard.CustomCommandId.ToString(), wizard.CustomCommandId.ToString());
                        index = customCommandComboBox.Items.Add(item);
                }
               customCommandComboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Returns Guid.Empty for anything that is not a ComboBoxItem, an item with a null or empty
        /// string Tag, or a Tag that is not a valid Guid (for example "abc" throws FormatException
        /// and yields Empty).
        /// </summary>
        private static Guid GetCustomCommandId(object item)
        {
            ComboBoxItem comboBoxItem = item as ComboBoxItem;
            
            if (comboBoxItem == null)
            {
                return Guid.Empty;
            }

            string id = comboBoxItem.Tag as string;
            if (string.IsNullOrEmpty(id))
            {
                return Guid.Empty;
            }

            Guid value;
            try
            {
                value = new Guid(id);
            }
            catch(FormatException)
            {
                return Guid.Empty;
            }

            return value;
        }

        /// <summary>
        /// Disposes the components container only on an explicit dispose, then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of flowPanel.Controls.Add sets the order that GetSelectedActionType and
        /// SelectActionType scan. All radio buttons share flowPanel, so they form one exclusive
        /// group. SetFlowBreak after each combo box or lone radio button puts every option on its
        /// own row, and a radio button sits on the same row as its parameter control.
        /// </summary>
        private void InitializeComponent()
        {
            resources = new ComponentResourceManager(typeof(SelectActionPage));
            flowPanel = new FlowLayoutPanel();
            createNewRadioButton = new RadioButton();
            createNewComboBox = new ObjectTypeComboBox();
            modifyRadioButton = new RadioButton();
            modifyComboBox = new ObjectTypeComboBox();
            copyRadioButton = new RadioButton();
            copyComboBox = new ObjectTypeComboBox();
            viewObjectsComboBox = new ObjectTypeComboBox();
            resetPasswordRadioButton = new RadioButton();
            changePasswordRadioButton = new RadioButton();
            enableAccountRadioButton = new RadioButton();
            disableAccountRadioButton = new RadioButton();
            unlockAccountRadioButton = new RadioButton();
            moveRadioButton = new RadioButton();
            addToGroupRadioButton = new RadioButton();
            removeFromGroupRadioButton = new RadioButton();
            manageGroupMembershipRadioButton = new RadioButton();
            deleteRadioButton = new RadioButton();
            createExchangeMailboxRadioButton = new RadioButton();
            viewObjectsRadioButton = new RadioButton();
            sendSmsRadioButton = new RadioButton();
            customCommandRadioButton = new RadioButton();
            customCommandComboBox = new ComboBox();
            linkToURLRadioButton = new RadioButton();
            linkToURLTextBox = new TextBox();
            openInNewWindowCheckBox = new CheckBox();
            SuspendLayout();
            flowPanel.SuspendLayout();
            // 
            // flowPanel
            // 
            flowPanel.Controls.Add(createNewRadioButton);
            flowPanel.Controls.Add(createNewComboBox);
            flowPanel.Controls.Add(modifyRadioButton);
            flowPanel.Controls.Add(modifyComboBox);
            flowPanel.Controls.Add(copyRadioButton);
            flowPanel.Controls.Add(copyComboBox);
            flowPanel.Controls.Add(viewObjectsRadioButton);
            flowPanel.Controls.Add(viewObjectsComboBox);
            flowPanel.Controls.Add(resetPasswordRadioButton);
            flowPanel.Controls.Add(changePasswordRadioButton);
            flowPanel.Controls.Add(enableAccountRadioButton);
            flowPanel.Controls.Add(disableAccountRadioButton);
            flowPanel.Controls.Add(unlockAccountRadioButton);
            flowPanel.Controls.Add(moveRadioButton);
            flowPanel.Controls.Add(addToGroupRadioButton);
            flowPanel.Controls.Add(removeFromGroupRadioButton);
            flowPanel.Controls.Add(manageGroupMembershipRadioButton);
            flowPanel.Controls.Add(deleteRadioButton);
            flowPanel.Controls.Add(createExchangeMailboxRadioButton);
            flowPanel.Controls.Add(sendSmsRadioButton);
            flowPanel.Controls.Add(customCommandRadioButton);
            flowPanel.Controls.Add(customCommandComboBox);
            flowPanel.Controls.Add(linkToURLRadioButton);
            flowPanel.Controls.Add(linkToURLTextBox);
            flowPanel.Controls.Add(openInNewWindowCheckBox);
            flowPanel.Margin = new Padding(0);
            flowPanel.Padding = new Padding(0, 0, 0, 12);
            flowPanel.AutoScroll = true;
            flowPanel.Location = new Point(25, 43);
            flowPanel.Size = new Size(560, 383);
            flowPanel.Dock = DockStyle.None;
            flowPanel.AutoSize = false;
            // 
            // createNewRadioButton
            // 
            createNewRadioButton.AutoSize = true;
            createNewRadioButton.Name = "createNewRadioButton";
            createNewRadioButton.MinimumSize = (Size) resources.GetObject("createNewRadioButton.MinimumSize");
            createNewRadioButton.Margin = new Padding(3, 5, 0, 5);
            createNewRadioButton.TabIndex = 104;
            createNewRadioButton.TabStop = true;
            createNewRadioButton.Text = resources.GetString("createNewRadioButton.Text");
            createNewRadioButton.UseVisualStyleBackColor = true;
            createNewRadioButton.Tag = HomePageActionType.CreateNew;
            // 
            // createNewComboBox
            // 
            createNewComboBox.FormattingEnabled = true;
            createNewComboBox.Name = "createNewComboBox";
            createNewComboBox.Size = new Size(149, 21);
            createNewComboBox.Margin = new Padding(0, 3, 3, 1);
            createNewComboBox.TabIndex = 105;
            flowPanel.SetFlowBreak(createNewComboBox, true);
            // 
            // modifyRadioButton
            // 
            modifyRadioButton.AutoSize = true;
            modifyRadioButton.Name = "modifyRadioButton";
            modifyRadioButton.MinimumSize = (Size) resources.GetObject("modifyRadioButton.MinimumSize");
            modifyRadioButton.Margin = new Padding(3, 5, 0, 5);
            modifyRadioButton.TabIndex = 106;
            modifyRadioButton.TabStop = true;
            modifyRadioButton.Text = resources.GetString("modifyRadioButton.Text");
            modifyRadioButton.UseVisualStyleBackColor = true;
            modifyRadioButton.Tag = HomePageActionType.Modify;
            // 
            // modifyComboBox
            // 
            modifyComboBox.FormattingEnabled = true;
            modifyComboBox.Name = "modifyComboBox";
            modifyComboBox.Size = new Size(149, 21);
            modifyComboBox.Margin = new Padding(0, 3, 3, 1);
            modifyComboBox.TabIndex = 107;
            flowPanel.SetFlowBreak(modifyComboBox, true);
            // 
            // copyRadioButton
            // 
            copyRadioButton.AutoSize = true;
            copyRadioButton.Name = "copyRadioButton";
            copyRadioButton.MinimumSize = (Size) resources.GetObject("copyRadioButton.MinimumSize");
            copyRadioButton.Margin = new Padding(3, 5, 0, 5);
            copyRadioButton.TabIndex = 106;
            copyRadioButton.TabStop = true;
            copyRadioButton.Text = resources.GetString("copyRadioButton.Text");
            copyRadioButton.UseVisualStyleBackColor = true;
            copyRadioButton.Tag = HomePageActionType.Copy;
            // 
            // copyComboBox
            // 
            copyComboBox.FormattingEnabled = true;
            copyComboBox.Name = "copyComboBox";
            copyComboBox.Size = new Size(149, 21);
            copyComboBox.Margin = new Padding(0, 3, 3, 1);
            copyComboBox.TabIndex = 107;
            flowPanel.SetFlowBreak(copyComboBox, true);
            // 
            // viewObjectsRadioButton
            // 
            viewObjectsRadioButton.AutoSize = true;
            viewObjectsRadioButton.Name = "viewObjectsRadioButton";
            viewObjectsRadioButton.MinimumSize = (Size) resources.GetObject("viewObjectsRadioButton.MinimumSize");
            viewObjectsRadioButton.Margin = new Padding(3, 5, 0, 5);
            viewObjectsRadioButton.TabIndex = 119;
            viewObjectsRadioButton.TabStop = true;
            viewObjectsRadioButton.Text = resources.GetString("viewObjectsRadioButton.Text");
            viewObjectsRadioButton.UseVisualStyleBackColor = true;
            viewObjectsRadioButton.Tag = HomePageActionType.ViewObjects;
            // 
            // viewObjectsComboBox
            // 
            viewObjectsComboBox.FormattingEnabled = true;
            viewObjectsComboBox.Name = "viewObjectsComboBox";
            viewObjectsComboBox.Size = new Size(149, 21);
            viewObjectsComboBox.Margin = new Padding(0, 3, 3, 1);
            viewObjectsComboBox.TabIndex = 107;
            flowPanel.SetFlowBreak(viewObjectsComboBox, true);
            // 
            // resetPasswordRadioButton
            // 
            resetPasswordRadioButton.AutoSize = true;
            resetPasswordRadioButton.Name = "resetPasswordRadioButton";
            resetPasswordRadioButton.MinimumSize = new Size(85, 22);
            resetPasswordRadioButton.TabIndex = 108;
            resetPasswordRadioButton.TabStop = true;
            resetPasswordRadioButton.Text = resources.GetString("resetPasswordRadioButton.Text");
            resetPasswordRadioButton.UseVisualStyleBackColor = true;
            resetPasswordRadioButton.Tag = HomePageActionType.ResetPassword;
            flowPanel.SetFlowBreak(resetPasswordRadioButton, true);
            // 
            // changePasswordRadioButton
            // 
            changePasswordRadioButton.AutoSize = true;
            changePasswordRadioButton.Name = "changePasswordRadioButton";
            changePasswordRadioButton.MinimumSize = new Size(85, 22);
            changePasswordRadioButton.TabIndex = 109;
            changePasswordRadioButton.TabStop = true;
            changePasswordRadioButton.Text = resources.GetString("changePasswordRadioButton.Text");
            changePasswordRadioButton.UseVisualStyleBackColor = true;
            changePasswordRadioButton.Tag = HomePageActionType.ChangePassowrd;
            flowPanel.SetFlowBreak(changePasswordRadioButton, true);
            // 
            // enableAccountRadioButton
            // 
            enableAccountRadioButton.AutoSize = true;
            enableAccountRadioButton.Name = "enableAccountRadioButton";
            enableAccountRadioButton.MinimumSize = new Size(85, 22);
            enableAccountRadioButton.TabIndex = 110;
            enableAccountRadioButton.TabStop = true;
            enableAccountRadioButton.Text = resources.GetString("enableAccountRadioButton.Text");
            enableAccountRadioButton.UseVisualStyleBackColor = true;
            enableAccountRadioButton.Tag = HomePageActionType.EnableAccount;
            flowPanel.SetFlowBreak(enableAccountRadioButton, true);
            // 
            // disableAccountRadioButton
            // 
            disableAccountRadioButton.AutoSize = true;
            disableAccountRadioButton.Name = "disableAccountRadioButton";
            disableAccountRadioButton.MinimumSize = new Size(85, 22);
            disableAccountRadioButton.TabIndex = 111;
            disableAccountRadioButton.TabStop = true;
            disableAccountRadioButton.Text = resources.GetString("disableAccountRadioButton.Text");
            disableAccountRadioButton.UseVisualStyleBackColor = true;
            disableAccountRadioButton.Tag = HomePageActionType.DisableAccount;
            flowPanel.SetFlowBreak(disableAccountRadioButton, true);
            // 
            // unlockAccountRadioButton
            // 
            unlockAccountRadioButton.AutoSize = true;
            unlockAccountRadioButton.Name = "unlockAccountRadioButton";
            unlockAccountRadioButton.MinimumSize = new Size(85, 22);
            unlockAccountRadioButton.TabIndex = 112;
            unlockAccountRadioButton.TabStop = true;
            unlockAccountRadioButton.Text = resources.GetString("unlockAccountRadioButton.Text");
            unlockAccountRadioButton.UseVisualStyleBackColor = true;
            unlockAccountRadioButton.Tag = HomePageActionType.UnlockAccount;
            flowPanel.SetFlowBreak(unlockAccountRadioButton, true);
            // 
            // moveRadioButton
            // 
            moveRadioButton.AutoSize = true;
            moveRadioButton.Name = "moveRadioButton";
            moveRadioButton.MinimumSize = new Size(85, 22);
            moveRadioButton.TabIndex = 113;
            moveRadioButton.TabStop = true;
            moveRadioButton.Text = resources.GetString("moveRadioButton.Text");
            moveRadioButton.UseVisualStyleBackColor = true;
            moveRadioButton.Tag = HomePageActionType.Move;
            flowPanel.SetFlowBreak(moveRadioButton, true);
            // 
            // addToGroupRadioButton
            // 
            addToGroupRadioButton.AutoSize = true;
            addToGroupRadioButton.Name = "addToGroupRadioButton";
            addToGroupRadioButton.MinimumSize = new Size(85, 22);
            addToGroupRadioButton.TabIndex = 114;
            addToGroupRadioButton.TabStop = true;
            addToGroupRadioButton.Text = resources.GetString("addToGroupRadioButton.Text");
            addToGroupRadioButton.UseVisualStyleBackColor = true;
            addToGroupRadioButton.Tag = HomePageActionType.AddToGroup;
            flowPanel.SetFlowBreak(addToGroupRadioButton, true);
            // 
            // removeFromGroupRadioButton
            // 
            removeFromGroupRadioButton.AutoSize = true;
            removeFromGroupRadioButton.Name = "removeFromGroupRadioButton";
            removeFromGroupRadioButton.MinimumSize = new Size(85, 22);
            removeFromGroupRadioButton.TabIndex = 115;
            removeFromGroupRadioButton.TabStop = true;
            removeFromGroupRadioButton.Text = resources.GetString("removeFromGroupRadioButton.Text");
            removeFromGroupRadioButton.UseVisualStyleBackColor = true;
            removeFromGroupRadioButton.Tag = HomePageActionType.RemoveFromGroup;
            flowPanel.SetFlowBreak(removeFromGroupRadioButton, true);
            // 
            // manageGroupMembershipRadioButton
            // 
            manageGroupMembershipRadioButton.AutoSize = true;
            manageGroupMembershipRadioButton.Name = "manageGroupMembershipRadioButton";
            manageGroupMembershipRadioButton.MinimumSize = new Size(85, 22);
            manageGroupMembershipRadioButton.TabIndex = 116;
            manageGroupMembershipRadioButton.TabStop = true;
            manageGroupMembershipRadioButton.Text = resources.GetString("manageGroupMembershipRadioButton.Text");
            manageGroupMembershipRadioButton.UseVisualStyleBackColor = true;
            manageGroupMembershipRadioButton.Tag = HomePageActionType.ManageGroupMembership;
            flowPanel.SetFlowBreak(manageGroupMembershipRadioButton, true);
            // 
            // deleteRadioButton
            // 
            deleteRadioButton.AutoSize = true;
            deleteRadioButton.Name = "deleteRadioButton";
            deleteRadioButton.MinimumSize = new Size(85, 22);
            deleteRadioButton.TabIndex = 117;
            deleteRadioButton.TabStop = true;
            deleteRadioButton.Text = resources.GetString("deleteRadioButton.Text");
            deleteRadioButton.UseVisualStyleBackColor = true;
            deleteRadioButton.Tag = HomePageActionType.Delete;
            flowPanel.SetFlowBreak(deleteRadioButton, true);
            // 
            // createExchangeMailboxRadioButton
            // 
            createExchangeMailboxRadioButton.AutoSize = true;
            createExchangeMailboxRadioButton.Name = "createExchangeMailboxRadioButton";
            createExchangeMailboxRadioButton.MinimumSize = new Size(85, 22);
            createExchangeMailboxRadioButton.TabIndex = 118;
            createExchangeMailboxRadioButton.TabStop = true;
            createExchangeMailboxRadioButton.Text = resources.GetString("createExchangeMailboxRadioButton.Text");
            createExchangeMailboxRadioButton.UseVisualStyleBackColor = true;
            createExchangeMailboxRadioButton.Tag = HomePageActionType.CreateMailbox;
            flowPanel.SetFlowBreak(createExchangeMailboxRadioButton, true);
            // 
            // sendSmsRadioButton
            // 
            sendSmsRadioButton.AutoSize = true;
            sendSmsRadioButton.Name = "sendSmsRadioButton";
            sendSmsRadioButton.MinimumSize = new Size(85, 22);
            sendSmsRadioButton.TabIndex = 119;
            sendSmsRadioButton.TabStop = true;
            sendSmsRadioButton.Text = resources.GetString("sendSmsRadioButton.Text");
            sendSmsRadioButton.UseVisualStyleBackColor = true;
            sendSmsRadioButton.Tag = HomePageActionType.SendSms;
            flowPanel.SetFlowBreak(sendSmsRadioButton, true);
            // 
            // customCommandRadioButton
            // 
            customCommandRadioButton.AutoSize = true;
            customCommandRadioButton.Name = "customCommandRadioButton";
            customCommandRadioButton.Margin = new Padding(3, 3, 0, 3);
            customCommandRadioButton.TabIndex = 120;
            customCommandRadioButton.TabStop = true;
            customCommandRadioButton.Text = resources.GetString("customCommandRadioButton.Text");
            customCommandRadioButton.UseVisualStyleBackColor = true;
            customCommandRadioButton.Tag = HomePageActionType.CustomCommand;
            customCommandRadioButton.MinimumSize = (Size) resources.GetObject("customCommandRadioButton.MinimumSize");
            // 
            // customCommandComboBox
            // 
            customCommandComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            customCommandComboBox.FormattingEnabled = true;
            customCommandComboBox.Name = "customCommandComboBox";
            customCommandComboBox.Size = (Size) resources.GetObject("customCommandComboBox.Size");
            customCommandComboBox.Margin = new Padding(0, 3, 0, 0);
            customCommandComboBox.TabIndex = 121;
            flowPanel.SetFlowBreak(customCommandComboBox, true);
            // 
            // linkToURLRadioButton
            // 
            linkToURLRadioButton.AutoSize = true;
            linkToURLRadioButton.Name = "linkToURLRadioButton";
            linkToURLRadioButton.Margin = new Padding(3, 2, 0, 0);
            linkToURLRadioButton.Padding = new Padding(0);
            linkToURLRadioButton.TabIndex = 122;
            linkToURLRadioButton.TabStop = true;
            linkToURLRadioButton.Text = resources.GetString("linkToURLRadioButton.Text");
            linkToURLRadioButton.UseVisualStyleBackColor = true;
            linkToURLRadioButton.Tag = HomePageActionType.LinkToURL;
            linkToURLRadioButton.MinimumSize = (Size) resources.GetObject("linkToURLRadioButton.MinimumSize");
            // 
            // linkToURLTextBox
            // 
            linkToURLTextBox.Name = "linkToURLTextBox";
            linkToURLTextBox.Size = (Size) resources.GetObject("linkToURLTextBox.Size");
            linkToURLTextBox.Margin = new Padding(0, 3, 0, 0);
            linkToURLTextBox.Padding = new Padding(2, 6, 0, 0);
            linkToURLTextBox.TabIndex = 123;
            // 
            // openInNewWindowCheckBox
            // 
            openInNewWindowCheckBox.AutoSize = true;
            openInNewWindowCheckBox.Name = "openInNewWindowCheckBox";
            openInNewWindowCheckBox.Size = new Size(80, 17);
            openInNewWindowCheckBox.Padding = new Padding(0, 3, 0, 0);
            openInNewWindowCheckBox.TabIndex = 124;
            openInNewWindowCheckBox.Text = resources.GetString("openInNewWindowCheckBox.Text");
            openInNewWindowCheckBox.UseVisualStyleBackColor = true;
            flowPanel.SetFlowBreak(openInNewWindowCheckBox, true);
            // 
            // SelectActionPage
            // 
            Margin = new Padding(0);
            Padding = new Padding(30, 12, 12, 12);
            Controls.Add(flowPanel);
            Name = "SelectActionPage";
            Text = resources.GetString("tabTitle");
            Controls.SetChildIndex(flowPanel, 0);
            flowPanel.ResumeLayout(false);
            flowPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

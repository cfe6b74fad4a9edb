using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal partial class SelectActionPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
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
        private RadioButton moveExchangeMailboxRadioButton;
        private RadioButton editOffice365PropertiesRadioButton;
        private RadioButton editExchangePropertiesRadioButton;
        private ComboBox editExchangePropertiesComboBox;
        private RadioButton viewObjectsRadioButton;
        private RadioButton sendSmsRadioButton;
        private RadioButton customCommandRadioButton;
        private RadioButton linkToURLRadioButton;
        private TextBoxWithValueRef linkToURLTextBox;
        private CheckBox openInNewWindowCheckBox;
        private ComboBox customCommandComboBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            moveExchangeMailboxRadioButton = new RadioButton();
            editOffice365PropertiesRadioButton = new RadioButton();
            editExchangePropertiesRadioButton = new RadioButton();
            editExchangePropertiesComboBox = new ComboBox();
            viewObjectsRadioButton = new RadioButton();
            sendSmsRadioButton = new RadioButton();
            customCommandRadioButton = new RadioButton();
            customCommandComboBox = new ComboBox();
            linkToURLRadioButton = new RadioButton();
            linkToURLTextBox = new TextBoxWithValueRef(components);
            openInNewWindowCheckBox = new CheckBox();

            SuspendLayout();
            flowPanel.SuspendLayout();

            // flowPanel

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
            flowPanel.Controls.Add(editExchangePropertiesRadioButton);
            flowPanel.Controls.Add(editExchangePropertiesComboBox);
            flowPanel.Controls.Add(moveExchangeMailboxRadioButton);
            flowPanel.Controls.Add(editOffice365PropertiesRadioButton);
            flowPanel.Controls.Add(sendSmsRadioButton);
            flowPanel.Controls.Add(customCommandRadioButton);
            flowPanel.Controls.Add(customCommandComboBox);
            flowPanel.Controls.Add(linkToURLRadioButton);
            flowPanel.Controls.Add(linkToURLTextBox);
            flowPanel.Controls.Add(openInNewWindowCheckBox);

            flowPanel.Margin = new Padding(0);
            flowPanel.Padding = new Padding(0, 0, 0, 12);
            flowPanel.AutoScroll = true;
            flowPanel.Location = new System.Drawing.Point(25, 43);
            flowPanel.Size = new System.Drawing.Size(560, 383);
            flowPanel.Dock = System.Windows.Forms.DockStyle.None;
            flowPanel.AutoSize = false;

            // createNewRadioButton

            createNewRadioButton.AutoSize = true;
            createNewRadioButton.Name = "createNewRadioButton";
            createNewRadioButton.MinimumSize = ((System.Drawing.Size)(resources.GetObject("createNewRadioButton.MinimumSize")));
            createNewRadioButton.Margin = new System.Windows.Forms.Padding(3, 5, 0, 5);
            createNewRadioButton.TabIndex = 104;
            createNewRadioButton.TabStop = true;
            createNewRadioButton.Text = resources.GetString("createNewRadioButton.Text");
            createNewRadioButton.UseVisualStyleBackColor = true;
            createNewRadioButton.Tag = HomePageActionType.CreateNew;

            // createNewComboBox

            createNewComboBox.FormattingEnabled = true;
            createNewComboBox.Name = "createNewComboBox";
            createNewComboBox.Size = new System.Drawing.Size(149, 21);
            createNewComboBox.Margin = new Padding(0, 3, 3, 1);
            createNewComboBox.TabIndex = 105;
            flowPanel.SetFlowBreak(createNewComboBox, true);

            // modifyRadioButton

            modifyRadioButton.AutoSize = true;
            modifyRadioButton.Name = "modifyRadioButton";
            modifyRadioButton.MinimumSize = ((System.Drawing.Size)(resources.GetObject("modifyRadioButton.MinimumSize")));
            modifyRadioButton.Margin = new System.Windows.Forms.Padding(3, 5, 0, 5);
            modifyRadioButton.TabIndex = 106;
            modifyRadioButton.TabStop = true;
            modifyRadioButton.Text = resources.GetString("modifyRadioButton.Text");
            modifyRadioButton.UseVisualStyleBackColor = true;
            modifyRadioButton.Tag = HomePageActionType.Modify;

            // modifyComboBox

            modifyComboBox.FormattingEnabled = true;
            modifyComboBox.Name = "modifyComboBox";
            modifyComboBox.Size = new System.Drawing.Size(149, 21);
            modifyComboBox.Margin = new Padding(0, 3, 3, 1);
            modifyComboBox.TabIndex = 107;
            flowPanel.SetFlowBreak(modifyComboBox, true);

            // copyRadioButton

            copyRadioButton.AutoSize = true;
            copyRadioButton.Name = "copyRadioButton";
            copyRadioButton.MinimumSize = ((System.Drawing.Size)(resources.GetObject("copyRadioButton.MinimumSize")));
            copyRadioButton.Margin = new System.Windows.Forms.Padding(3, 5, 0, 5);
            copyRadioButton.TabIndex = 106;
            copyRadioButton.TabStop = true;
            copyRadioButton.Text = resources.GetString("copyRadioButton.Text");
            copyRadioButton.UseVisualStyleBackColor = true;
            copyRadioButton.Tag = HomePageActionType.Copy;

            // copyComboBox

            copyComboBox.FormattingEnabled = true;
            copyComboBox.Name = "copyComboBox";
            copyComboBox.Size = new System.Drawing.Size(149, 21);
            copyComboBox.Margin = new Padding(0, 3, 3, 1);
            copyComboBox.TabIndex = 107;
            flowPanel.SetFlowBreak(copyComboBox, true);

            // viewObjectsRadioButton

            viewObjectsRadioButton.AutoSize = true;
            viewObjectsRadioButton.Name = "viewObjectsRadioButton";
            viewObjectsRadioButton.MinimumSize = ((System.Drawing.Size)(resources.GetObject("viewObjectsRadioButton.MinimumSize")));
            viewObjectsRadioButton.Margin = new System.Windows.Forms.Padding(3, 5, 0, 5);
            viewObjectsRadioButton.TabIndex = 108;
            viewObjectsRadioButton.TabStop = true;
            viewObjectsRadioButton.Text = resources.GetString("viewObjectsRadioButton.Text");
            viewObjectsRadioButton.UseVisualStyleBackColor = true;
            viewObjectsRadioButton.Tag = HomePageActionType.ViewObjects;

            // viewObjectsComboBox

            viewObjectsComboBox.FormattingEnabled = true;
            viewObjectsComboBox.Name = "viewObjectsComboBox";
            viewObjectsComboBox.Size = new System.Drawing.Size(149, 21);
            viewObjectsComboBox.Margin = new Padding(0, 3, 3, 1);
            viewObjectsComboBox.TabIndex = 109;
            flowPanel.SetFlowBreak(viewObjectsComboBox, true);

            // resetPasswordRadioButton

            resetPasswordRadioButton.AutoSize = true;
            resetPasswordRadioButton.Name = "resetPasswordRadioButton";
            resetPasswordRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            resetPasswordRadioButton.TabIndex = 110;
            resetPasswordRadioButton.TabStop = true;
            resetPasswordRadioButton.Text = resources.GetString("resetPasswordRadioButton.Text");
            resetPasswordRadioButton.UseVisualStyleBackColor = true;
            resetPasswordRadioButton.Tag = HomePageActionType.ResetPassword;
            flowPanel.SetFlowBreak(resetPasswordRadioButton, true);

            // changePasswordRadioButton

            changePasswordRadioButton.AutoSize = true;
            changePasswordRadioButton.Name = "changePasswordRadioButton";
            changePasswordRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            changePasswordRadioButton.TabIndex = 111;
            changePasswordRadioButton.TabStop = true;
            changePasswordRadioButton.Text = resources.GetString("changePasswordRadioButton.Text");
            changePasswordRadioButton.UseVisualStyleBackColor = true;
            changePasswordRadioButton.Tag = HomePageActionType.ChangePassowrd;
            flowPanel.SetFlowBreak(changePasswordRadioButton, true);

            // enableAccountRadioButton

            enableAccountRadioButton.AutoSize = true;
            enableAccountRadioButton.Name = "enableAccountRadioButton";
            enableAccountRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            enableAccountRadioButton.TabIndex = 112;
            enableAccountRadioButton.TabStop = true;
            enableAccountRadioButton.Text = resources.GetString("enableAccountRadioButton.Text");
            enableAccountRadioButton.UseVisualStyleBackColor = true;
            enableAccountRadioButton.Tag = HomePageActionType.EnableAccount;
            flowPanel.SetFlowBreak(enableAccountRadioButton, true);

            // disableAccountRadioButton

            disableAccountRadioButton.AutoSize = true;
            disableAccountRadioButton.Name = "disableAccountRadioButton";
            disableAccountRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            disableAccountRadioButton.TabIndex = 113;
            disableAccountRadioButton.TabStop = true;
            disableAccountRadioButton.Text = resources.GetString("disableAccountRadioButton.Text");
            disableAccountRadioButton.UseVisualStyleBackColor = true;
            disableAccountRadioButton.Tag = HomePageActionType.DisableAccount;
            flowPanel.SetFlowBreak(disableAccountRadioButton, true);

            // unlockAccountRadioButton

            unlockAccountRadioButton.AutoSize = true;
            unlockAccountRadioButton.Name = "unlockAccountRadioButton";
            unlockAccountRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            unlockAccountRadioButton.TabIndex = 114;
            unlockAccountRadioButton.TabStop = true;
            unlockAccountRadioButton.Text = resources.GetString("unlockAccountRadioButton.Text");
            unlockAccountRadioButton.UseVisualStyleBackColor = true;
            unlockAccountRadioButton.Tag = HomePageActionType.UnlockAccount;
            flowPanel.SetFlowBreak(unlockAccountRadioButton, true);

            // moveRadioButton

            moveRadioButton.AutoSize = true;
            moveRadioButton.Name = "moveRadioButton";
            moveRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            moveRadioButton.TabIndex = 115;
            moveRadioButton.TabStop = true;
            moveRadioButton.Text = resources.GetString("moveRadioButton.Text");
            moveRadioButton.UseVisualStyleBackColor = true;
            moveRadioButton.Tag = HomePageActionType.Move;
            flowPanel.SetFlowBreak(moveRadioButton, true);

            // addToGroupRadioButton

            addToGroupRadioButton.AutoSize = true;
            addToGroupRadioButton.Name = "addToGroupRadioButton";
            addToGroupRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            addToGroupRadioButton.TabIndex = 116;
            addToGroupRadioButton.TabStop = true;
            addToGroupRadioButton.Text = resources.GetString("addToGroupRadioButton.Text");
            addToGroupRadioButton.UseVisualStyleBackColor = true;
            addToGroupRadioButton.Tag = HomePageActionType.AddToGroup;
            flowPanel.SetFlowBreak(addToGroupRadioButton, true);

            // removeFromGroupRadioButton

            removeFromGroupRadioButton.AutoSize = true;
            removeFromGroupRadioButton.Name = "removeFromGroupRadioButton";
            removeFromGroupRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            removeFromGroupRadioButton.TabIndex = 117;
            removeFromGroupRadioButton.TabStop = true;
            removeFromGroupRadioButton.Text = resources.GetString("removeFromGroupRadioButton.Text");
            removeFromGroupRadioButton.UseVisualStyleBackColor = true;
            removeFromGroupRadioButton.Tag = HomePageActionType.RemoveFromGroup;
            flowPanel.SetFlowBreak(removeFromGroupRadioButton, true);

            // manageGroupMembershipRadioButton

            manageGroupMembershipRadioButton.AutoSize = true;
            manageGroupMembershipRadioButton.Name = "manageGroupMembershipRadioButton";
            manageGroupMembershipRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            manageGroupMembershipRadioButton.TabIndex = 118;
            manageGroupMembershipRadioButton.TabStop = true;
            manageGroupMembershipRadioButton.Text = resources.GetString("manageGroupMembershipRadioButton.Text");
            manageGroupMembershipRadioButton.UseVisualStyleBackColor = true;
            manageGroupMembershipRadioButton.Tag = HomePageActionType.ManageGroupMembership;
            flowPanel.SetFlowBreak(manageGroupMembershipRadioButton, true);

            // deleteRadioButton

            deleteRadioButton.AutoSize = true;
            deleteRadioButton.Name = "deleteRadioButton";
            deleteRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            deleteRadioButton.TabIndex = 119;
            deleteRadioButton.TabStop = true;
            deleteRadioButton.Text = resources.GetString("deleteRadioButton.Text");
            deleteRadioButton.UseVisualStyleBackColor = true;
            deleteRadioButton.Tag = HomePageActionType.Delete;
            flowPanel.SetFlowBreak(deleteRadioButton, true);

            // createExchangeMailboxRadioButton

            createExchangeMailboxRadioButton.AutoSize = true;
            createExchangeMailboxRadioButton.Name = "createExchangeMailboxRadioButton";
            createExchangeMailboxRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            createExchangeMailboxRadioButton.TabIndex = 120;
            createExchangeMailboxRadioButton.TabStop = true;
            createExchangeMailboxRadioButton.Text = resources.GetString("createExchangeMailboxRadioButton.Text");
            createExchangeMailboxRadioButton.UseVisualStyleBackColor = true;
            createExchangeMailboxRadioButton.Tag = HomePageActionType.CreateMailbox;
            flowPanel.SetFlowBreak(createExchangeMailboxRadioButton, true);

            // editExchangePropertiesRadioButton

            editExchangePropertiesRadioButton.AutoSize = true;
            editExchangePropertiesRadioButton.Name = "editExchangePropertiesRadioButton";
            editExchangePropertiesRadioButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            editExchangePropertiesRadioButton.TabIndex = 121;
            editExchangePropertiesRadioButton.TabStop = true;
            editExchangePropertiesRadioButton.Text = resources.GetString("editExchangePropertiesRadioButton.Text");
            editExchangePropertiesRadioButton.UseVisualStyleBackColor = true;
            editExchangePropertiesRadioButton.Tag = HomePageActionType.ModifyExchangeProperties;
            editExchangePropertiesRadioButton.MinimumSize = (System.Drawing.Size)resources.GetObject("editExchangePropertiesRadioButton.MinimumSize");

            // editExchangePropertiesComboBox

            editExchangePropertiesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            editExchangePropertiesComboBox.FormattingEnabled = true;
            editExchangePropertiesComboBox.Name = "editExchangePropertiesComboBox";
            editExchangePropertiesComboBox.Size = (System.Drawing.Size)resources.GetObject("editExchangePropertiesComboBox.Size");
            editExchangePropertiesComboBox.Margin = new Padding(0, 3, 0, 0);
            editExchangePropertiesComboBox.TabIndex = 122;
            flowPanel.SetFlowBreak(editExchangePropertiesComboBox, true);

            // moveExchangeMailboxRadioButton

            moveExchangeMailboxRadioButton.AutoSize = true;
            moveExchangeMailboxRadioButton.Name = "moveExchangeMailboxRadioButton";
            moveExchangeMailboxRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            moveExchangeMailboxRadioButton.TabIndex = 123;
            moveExchangeMailboxRadioButton.TabStop = true;
            moveExchangeMailboxRadioButton.Text = resources.GetString("moveExchangeMailboxRadioButton.Text");
            moveExchangeMailboxRadioButton.UseVisualStyleBackColor = true;
            moveExchangeMailboxRadioButton.Tag = HomePageActionType.MoveMailbox;
            flowPanel.SetFlowBreak(moveExchangeMailboxRadioButton, true);

            // editOffice365PropertiesRadioButton

            editOffice365PropertiesRadioButton.AutoSize = true;
            editOffice365PropertiesRadioButton.Name = "editOffice365PropertiesRadioButton";
            editOffice365PropertiesRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            editOffice365PropertiesRadioButton.TabIndex = 123;
            editOffice365PropertiesRadioButton.TabStop = true;
            editOffice365PropertiesRadioButton.Text = resources.GetString("editOffice365PropertiesRadioButton.Text");
            editOffice365PropertiesRadioButton.UseVisualStyleBackColor = true;
            editOffice365PropertiesRadioButton.Tag = HomePageActionType.EditO365Properties;
            flowPanel.SetFlowBreak(editOffice365PropertiesRadioButton, true);

            // sendSmsRadioButton

            sendSmsRadioButton.AutoSize = true;
            sendSmsRadioButton.Name = "sendSmsRadioButton";
            sendSmsRadioButton.MinimumSize = new System.Drawing.Size(85, 22);
            sendSmsRadioButton.TabIndex = 124;
            sendSmsRadioButton.TabStop = true;
            sendSmsRadioButton.Text = resources.GetString("sendSmsRadioButton.Text");
            sendSmsRadioButton.UseVisualStyleBackColor = true;
            sendSmsRadioButton.Tag = HomePageActionType.SendSms;
            flowPanel.SetFlowBreak(sendSmsRadioButton, true);

            // customCommandRadioButton

            customCommandRadioButton.AutoSize = true;
            customCommandRadioButton.Name = "customCommandRadioButton";
            customCommandRadioButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            customCommandRadioButton.TabIndex = 125;
            customCommandRadioButton.TabStop = true;
            customCommandRadioButton.Text = resources.GetString("customCommandRadioButton.Text");
            customCommandRadioButton.UseVisualStyleBackColor = true;
            customCommandRadioButton.Tag = HomePageActionType.CustomCommand;
            customCommandRadioButton.MinimumSize = (System.Drawing.Size)resources.GetObject("customCommandRadioButton.MinimumSize");

            // customCommandComboBox

            customCommandComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            customCommandComboBox.FormattingEnabled = true;
            customCommandComboBox.Name = "customCommandComboBox";
            customCommandComboBox.Size = (System.Drawing.Size)resources.GetObject("customCommandComboBox.Size");
            customCommandComboBox.Margin = new Padding(0, 3, 0, 0);
            customCommandComboBox.TabIndex = 126;
            flowPanel.SetFlowBreak(customCommandComboBox, true);

            // linkToURLRadioButton

            linkToURLRadioButton.AutoSize = true;
            linkToURLRadioButton.Name = "linkToURLRadioButton";
            linkToURLRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 0, 0);
            linkToURLRadioButton.Padding = new Padding(0);
            linkToURLRadioButton.TabIndex = 127;
            linkToURLRadioButton.TabStop = true;
            linkToURLRadioButton.Text = resources.GetString("linkToURLRadioButton.Text");
            linkToURLRadioButton.UseVisualStyleBackColor = true;
            linkToURLRadioButton.Tag = HomePageActionType.LinkToURL;
            linkToURLRadioButton.MinimumSize = (System.Drawing.Size)resources.GetObject("linkToURLRadioButton.MinimumSize");

            // linkToURLTextBox

            linkToURLTextBox.Name = "linkToURLTextBox";
            linkToURLTextBox.Size = (System.Drawing.Size)resources.GetObject("linkToURLTextBox.Size");
            linkToURLTextBox.Margin = new Padding(0, 3, 0, 0);
            linkToURLTextBox.Padding = new Padding(2, 6, 0, 0);
            linkToURLTextBox.ServiceSchema = null;
            linkToURLTextBox.TabIndex = 128;

            // openInNewWindowCheckBox

            openInNewWindowCheckBox.AutoSize = true;
            openInNewWindowCheckBox.Name = "openInNewWindowCheckBox";
            openInNewWindowCheckBox.Size = new System.Drawing.Size(80, 17);
            openInNewWindowCheckBox.Padding = new Padding(0, 3, 0, 0);
            openInNewWindowCheckBox.TabIndex = 129;
            openInNewWindowCheckBox.Text = resources.GetString("openInNewWindowCheckBox.Text");
            openInNewWindowCheckBox.UseVisualStyleBackColor = true;
            flowPanel.SetFlowBreak(openInNewWindowCheckBox, true);

            // SelectActionPage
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
        #endregion
    }
}

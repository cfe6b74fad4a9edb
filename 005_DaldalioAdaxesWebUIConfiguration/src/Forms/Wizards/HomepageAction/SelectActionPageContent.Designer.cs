namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	partial class SelectActionPageContent
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectActionPageContent));
			this.flowPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.createNewRadioButton = new System.Windows.Forms.RadioButton();
			this.createNewComboBox = new ObjectTypeComboBox();
			this.modifyRadioButton = new System.Windows.Forms.RadioButton();
			this.modifyComboBox = new ObjectTypeComboBox();
			this.copyRadioButton = new System.Windows.Forms.RadioButton();
			this.copyComboBox = new ObjectTypeComboBox();
			this.resetPasswordRadioButton = new System.Windows.Forms.RadioButton();
			this.changePasswordRadioButton = new System.Windows.Forms.RadioButton();
			this.enableAccountRadioButton = new System.Windows.Forms.RadioButton();
			this.disableAccountRadioButton = new System.Windows.Forms.RadioButton();
			this.unlockAccountRadioButton = new System.Windows.Forms.RadioButton();
			this.moveRadioButton = new System.Windows.Forms.RadioButton();
			this.addToGroupRadioButton = new System.Windows.Forms.RadioButton();
			this.removeFromGroupRadioButton = new System.Windows.Forms.RadioButton();
			this.manageGroupMembershipRadioButton = new System.Windows.Forms.RadioButton();
			this.deleteRadioButton = new System.Windows.Forms.RadioButton();
			this.createExchangeMailboxRadioButton = new System.Windows.Forms.RadioButton();
			this.sendSmsRadioButton = new System.Windows.Forms.RadioButton();
			this.customCommandRadioButton = new System.Windows.Forms.RadioButton();
			this.customCommandComboBox = new System.Windows.Forms.ComboBox();
			this.linkToURLRadioButton = new System.Windows.Forms.RadioButton();
			this.linkToURLTextBox = new System.Windows.Forms.TextBox();
			this.openInNewWindowCheckBox = new System.Windows.Forms.CheckBox();
			this.flowPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowPanel
			// 
			resources.ApplyResources(this.flowPanel, "flowPanel");
			this.flowPanel.Controls.Add(this.createNewRadioButton);
			this.flowPanel.Controls.Add(this.createNewComboBox);
			this.flowPanel.Controls.Add(this.modifyRadioButton);
			this.flowPanel.Controls.Add(this.modifyComboBox);
			this.flowPanel.Controls.Add(this.copyRadioButton);
			this.flowPanel.Controls.Add(this.copyComboBox);
			this.flowPanel.Controls.Add(this.resetPasswordRadioButton);
			this.flowPanel.Controls.Add(this.changePasswordRadioButton);
			this.flowPanel.Controls.Add(this.enableAccountRadioButton);
			this.flowPanel.Controls.Add(this.disableAccountRadioButton);
			this.flowPanel.Controls.Add(this.unlockAccountRadioButton);
			this.flowPanel.Controls.Add(this.moveRadioButton);
			this.flowPanel.Controls.Add(this.addToGroupRadioButton);
			this.flowPanel.Controls.Add(this.removeFromGroupRadioButton);
			this.flowPanel.Controls.Add(this.manageGroupMembershipRadioButton);
			this.flowPanel.Controls.Add(this.deleteRadioButton);
			this.flowPanel.Controls.Add(this.createExchangeMailboxRadioButton);
			this.flowPanel.Controls.Add(this.sendSmsRadioButton);
			this.flowPanel.Controls.Add(this.customCommandRadioButton);
			this.flowPanel.Controls.Add(this.customCommandComboBox);
			this.flowPanel.Controls.Add(this.linkToURLRadioButton);
			this.flowPanel.Controls.Add(this.linkToURLTextBox);
			this.flowPanel.Controls.Add(this.openInNewWindowCheckBox);
			this.flowPanel.Name = "flowPanel";
			// 
			// createNewRadioButton
			// 
			resources.ApplyResources(this.createNewRadioButton, "createNewRadioButton");
			this.createNewRadioButton.MinimumSize = new System.Drawing.Size(125, 17);
			this.createNewRadioButton.Name = "createNewRadioButton";
			this.createNewRadioButton.TabStop = true;
			this.createNewRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.CreateNew;
			this.createNewRadioButton.UseVisualStyleBackColor = true;
			// 
			// createNewComboBox
			// 
			this.createNewComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flowPanel.SetFlowBreak(this.createNewComboBox, true);
			this.createNewComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.createNewComboBox, "createNewComboBox");
			this.createNewComboBox.Name = "createNewComboBox";
			this.createNewComboBox.SelectedObjectType = "";
			// 
			// modifyRadioButton
			// 
			resources.ApplyResources(this.modifyRadioButton, "modifyRadioButton");
			this.modifyRadioButton.MinimumSize = new System.Drawing.Size(125, 17);
			this.modifyRadioButton.Name = "modifyRadioButton";
			this.modifyRadioButton.TabStop = true;
			this.modifyRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.Modify;
			this.modifyRadioButton.UseVisualStyleBackColor = true;
			// 
			// modifyComboBox
			// 
			this.modifyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flowPanel.SetFlowBreak(this.modifyComboBox, true);
			this.modifyComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.modifyComboBox, "modifyComboBox");
			this.modifyComboBox.Name = "modifyComboBox";
			this.modifyComboBox.SelectedObjectType = "";
			// 
			// copyRadioButton
			// 
			resources.ApplyResources(this.copyRadioButton, "copyRadioButton");
			this.copyRadioButton.MinimumSize = new System.Drawing.Size(125, 17);
			this.copyRadioButton.Name = "copyRadioButton";
			this.copyRadioButton.TabStop = true;
			this.copyRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.Copy;
			this.copyRadioButton.UseVisualStyleBackColor = true;
			// 
			// copyComboBox
			// 
			this.copyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flowPanel.SetFlowBreak(this.copyComboBox, true);
			this.copyComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.copyComboBox, "copyComboBox");
			this.copyComboBox.Name = "copyComboBox";
			this.copyComboBox.SelectedObjectType = "";
			// 
			// resetPasswordRadioButton
			// 
			resources.ApplyResources(this.resetPasswordRadioButton, "resetPasswordRadioButton");
			this.flowPanel.SetFlowBreak(this.resetPasswordRadioButton, true);
			this.resetPasswordRadioButton.Name = "resetPasswordRadioButton";
			this.resetPasswordRadioButton.TabStop = true;
			this.resetPasswordRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.ResetPassword;
			this.resetPasswordRadioButton.UseVisualStyleBackColor = true;
			// 
			// changePasswordRadioButton
			// 
			resources.ApplyResources(this.changePasswordRadioButton, "changePasswordRadioButton");
			this.flowPanel.SetFlowBreak(this.changePasswordRadioButton, true);
			this.changePasswordRadioButton.Name = "changePasswordRadioButton";
			this.changePasswordRadioButton.TabStop = true;
			this.changePasswordRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.ChangePassowrd;
			this.changePasswordRadioButton.UseVisualStyleBackColor = true;
			// 
			// enableAccountRadioButton
			// 
			resources.ApplyResources(this.enableAccountRadioButton, "enableAccountRadioButton");
			this.flowPanel.SetFlowBreak(this.enableAccountRadioButton, true);
			this.enableAccountRadioButton.Name = "enableAccountRadioButton";
			this.enableAccountRadioButton.TabStop = true;
			this.enableAccountRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.EnableAccount;
			this.enableAccountRadioButton.UseVisualStyleBackColor = true;
			// 
			// disableAccountRadioButton
			// 
			resources.ApplyResources(this.disableAccountRadioButton, "disableAccountRadioButton");
			this.flowPanel.SetFlowBreak(this.disableAccountRadioButton, true);
			this.disableAccountRadioButton.Name = "disableAccountRadioButton";
			this.disableAccountRadioButton.TabStop = true;
			this.disableAccountRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.DisableAccount;
			this.disableAccountRadioButton.UseVisualStyleBackColor = true;
			// 
			// unlockAccountRadioButton
			// 
			resources.ApplyResources(this.unlockAccountRadioButton, "unlockAccountRadioButton");
			this.flowPanel.SetFlowBreak(this.unlockAccountRadioButton, true);
			this.unlockAccountRadioButton.Name = "unlockAccountRadioButton";
			this.unlockAccountRadioButton.TabStop = true;
			this.unlockAccountRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.UnlockAccount;
			this.unlockAccountRadioButton.UseVisualStyleBackColor = true;
			// 
			// moveRadioButton
			// 
			resources.ApplyResources(this.moveRadioButton, "moveRadioButton");
			this.flowPanel.SetFlowBreak(this.moveRadioButton, true);
			this.moveRadioButton.Name = "moveRadioButton";
			this.moveRadioButton.TabStop = true;
			this.moveRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.Move;
			this.moveRadioButton.UseVisualStyleBackColor = true;
			// 
			// addToGroupRadioButton
			// 
			resources.ApplyResources(this.addToGroupRadioButton, "addToGroupRadioButton");
			this.flowPanel.SetFlowBreak(this.addToGroupRadioButton, true);
			this.addToGroupRadioButton.Name = "addToGroupRadioButton";
			this.addToGroupRadioButton.TabStop = true;
			this.addToGroupRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.AddToGroup;
			this.addToGroupRadioButton.UseVisualStyleBackColor = true;
			// 
			// removeFromGroupRadioButton
			// 
			resources.ApplyResources(this.removeFromGroupRadioButton, "removeFromGroupRadioButton");
			this.flowPanel.SetFlowBreak(this.removeFromGroupRadioButton, true);
			this.removeFromGroupRadioButton.Name = "removeFromGroupRadioButton";
			this.removeFromGroupRadioButton.TabStop = true;
			this.removeFromGroupRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.RemoveFromGroup;
			this.removeFromGroupRadioButton.UseVisualStyleBackColor = true;
			// 
			// manageGroupMembershipRadioButton
			// 
			resources.ApplyResources(this.manageGroupMembershipRadioButton, "manageGroupMembershipRadioButton");
			this.flowPanel.SetFlowBreak(this.manageGroupMembershipRadioButton, true);
			this.manageGroupMembershipRadioButton.Name = "manageGroupMembershipRadioButton";
			this.manageGroupMembershipRadioButton.TabStop = true;
			this.manageGroupMembershipRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.ManageGroupMembership;
			this.manageGroupMembershipRadioButton.UseVisualStyleBackColor = true;
			// 
			// deleteRadioButton
			// 
			resources.ApplyResources(this.deleteRadioButton, "deleteRadioButton");
			this.flowPanel.SetFlowBreak(this.deleteRadioButton, true);
			this.deleteRadioButton.Name = "deleteRadioButton";
			this.deleteRadioButton.TabStop = true;
			this.deleteRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.Delete;
			this.deleteRadioButton.UseVisualStyleBackColor = true;
			// 
			// createExchangeMailboxRadioButton
			// 
			resources.ApplyResources(this.createExchangeMailboxRadioButton, "createExchangeMailboxRadioButton");
			this.flowPanel.SetFlowBreak(this.createExchangeMailboxRadioButton, true);
			this.createExchangeMailboxRadioButton.Name = "createExchangeMailboxRadioButton";
			this.createExchangeMailboxRadioButton.TabStop = true;
			this.createExchangeMailboxRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.CreateMailbox;
			this.createExchangeMailboxRadioButton.UseVisualStyleBackColor = true;
			// 
			// sendSmsRadioButton
			// 
			resources.ApplyResources(this.sendSmsRadioButton, "sendSmsRadioButton");
			this.flowPanel.SetFlowBreak(this.sendSmsRadioButton, true);
			this.sendSmsRadioButton.Name = "sendSmsRadioButton";
			this.sendSmsRadioButton.TabStop = true;
			this.sendSmsRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.SendSms;
			this.sendSmsRadioButton.UseVisualStyleBackColor = true;
			// 
			// customCommandRadioButton
			// 
			resources.ApplyResources(this.customCommandRadioButton, "customCommandRadioButton");
			this.customCommandRadioButton.MinimumSize = new System.Drawing.Size(125, 17);
			this.customCommandRadioButton.Name = "customCommandRadioButton";
			this.customCommandRadioButton.TabStop = true;
			this.customCommandRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.CustomCommand;
			this.customCommandRadioButton.UseVisualStyleBackColor = true;
			// 
			// customCommandComboBox
			// 
			this.customCommandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flowPanel.SetFlowBreak(this.customCommandComboBox, true);
			this.customCommandComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.customCommandComboBox, "customCommandComboBox");
			this.customCommandComboBox.Name = "customCommandComboBox";
			// 
			// linkToURLRadioButton
			// 
			resources.ApplyResources(this.linkToURLRadioButton, "linkToURLRadioButton");
			this.linkToURLRadioButton.MinimumSize = new System.Drawing.Size(125, 17);
			this.linkToURLRadioButton.Name = "linkToURLRadioButton";
			this.linkToURLRadioButton.TabStop = true;
			this.linkToURLRadioButton.Tag = Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.HomePageActionType.LinkToURL;
			this.linkToURLRadioButton.UseVisualStyleBackColor = true;
			// 
			// linkToURLTextBox
			// 
			resources.ApplyResources(this.linkToURLTextBox, "linkToURLTextBox");
			this.linkToURLTextBox.Name = "linkToURLTextBox";
			// 
			// openInNewWindowCheckBox
			// 
			resources.ApplyResources(this.openInNewWindowCheckBox, "openInNewWindowCheckBox");
			this.flowPanel.SetFlowBreak(this.openInNewWindowCheckBox, true);
			this.openInNewWindowCheckBox.Name = "openInNewWindowCheckBox";
			this.openInNewWindowCheckBox.UseVisualStyleBackColor = true;
			// 
			// SelectActionPageContent
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.flowPanel);
			this.Name = "SelectActionPageContent";
			this.flowPanel.ResumeLayout(false);
			this.flowPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowPanel;
		private System.Windows.Forms.RadioButton createNewRadioButton;
		private ObjectTypeComboBox createNewComboBox;
		private System.Windows.Forms.RadioButton modifyRadioButton;
		private ObjectTypeComboBox modifyComboBox;
		private System.Windows.Forms.RadioButton copyRadioButton;
		private ObjectTypeComboBox copyComboBox;
		private System.Windows.Forms.RadioButton resetPasswordRadioButton;
		private System.Windows.Forms.RadioButton changePasswordRadioButton;
		private System.Windows.Forms.RadioButton enableAccountRadioButton;
		private System.Windows.Forms.RadioButton disableAccountRadioButton;
		private System.Windows.Forms.RadioButton unlockAccountRadioButton;
		private System.Windows.Forms.RadioButton moveRadioButton;
		private System.Windows.Forms.RadioButton addToGroupRadioButton;
		private System.Windows.Forms.RadioButton removeFromGroupRadioButton;
		private System.Windows.Forms.RadioButton manageGroupMembershipRadioButton;
		private System.Windows.Forms.RadioButton deleteRadioButton;
		private System.Windows.Forms.RadioButton createExchangeMailboxRadioButton;
		private System.Windows.Forms.RadioButton sendSmsRadioButton;
		private System.Windows.Forms.RadioButton customCommandRadioButton;
		private System.Windows.Forms.RadioButton linkToURLRadioButton;
		private System.Windows.Forms.TextBox linkToURLTextBox;
		private System.Windows.Forms.CheckBox openInNewWindowCheckBox;
		private System.Windows.Forms.ComboBox customCommandComboBox;
	}
}

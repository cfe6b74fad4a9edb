namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties
{
    partial class ControlView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode generalPropertiesNode = new System.Windows.Forms.TreeNode("General Properties");
            System.Windows.Forms.TreeNode customAttributesNode = new System.Windows.Forms.TreeNode("Custom Attributes");
            System.Windows.Forms.TreeNode generalNode = new System.Windows.Forms.TreeNode("General", new System.Windows.Forms.TreeNode[] {
            generalPropertiesNode,
            customAttributesNode});
            System.Windows.Forms.TreeNode emailAddressesNode = new System.Windows.Forms.TreeNode("E-Mail Addresses");
            System.Windows.Forms.TreeNode messagingRecordsManagementNode = new System.Windows.Forms.TreeNode("Messaging Records Management");
            System.Windows.Forms.TreeNode federatingSharingNode = new System.Windows.Forms.TreeNode("Federating Sharing");
            System.Windows.Forms.TreeNode storageQuotasNode = new System.Windows.Forms.TreeNode("Storage Quotas");
            System.Windows.Forms.TreeNode archiveQuotasNode = new System.Windows.Forms.TreeNode("Archive Quotas");
            System.Windows.Forms.TreeNode mailboxSettingsNode = new System.Windows.Forms.TreeNode("Mailbox Settings", new System.Windows.Forms.TreeNode[] {
            messagingRecordsManagementNode,
            federatingSharingNode,
            storageQuotasNode,
            archiveQuotasNode});
            System.Windows.Forms.TreeNode deliveryOptionsNode = new System.Windows.Forms.TreeNode("Delivery Options");
            System.Windows.Forms.TreeNode messageSizeRestrictionsNode = new System.Windows.Forms.TreeNode("Message Size Restrictions");
            System.Windows.Forms.TreeNode messageDeliveryRestrictionsNode = new System.Windows.Forms.TreeNode("Message Delivery Restrictions");
            System.Windows.Forms.TreeNode messageModerationNode = new System.Windows.Forms.TreeNode("Message Moderation");
            System.Windows.Forms.TreeNode mailFlowSettingsNode = new System.Windows.Forms.TreeNode("Mail Flow Settings", new System.Windows.Forms.TreeNode[] {
            deliveryOptionsNode,
            messageSizeRestrictionsNode,
            messageDeliveryRestrictionsNode,
            messageModerationNode});
            System.Windows.Forms.TreeNode mailboxFeaturesNode = new System.Windows.Forms.TreeNode("Mailbox Features");
            System.Windows.Forms.TreeNode automaticRepliesNode = new System.Windows.Forms.TreeNode("Automatic Replies");
            System.Windows.Forms.TreeNode calendarSettingsNode = new System.Windows.Forms.TreeNode("Calendar Settings");
            System.Windows.Forms.TreeNode mailboxRightsNode = new System.Windows.Forms.TreeNode("Mailbox Rights");
            System.Windows.Forms.TreeNode sendAsNode = new System.Windows.Forms.TreeNode("Send As");
            System.Windows.Forms.TreeNode fullAccessNode = new System.Windows.Forms.TreeNode("Full Access");
            System.Windows.Forms.TreeNode mailboxSecurityNode = new System.Windows.Forms.TreeNode("Mailbox Security", new System.Windows.Forms.TreeNode[] {
            mailboxRightsNode,
            sendAsNode,
            fullAccessNode});
            System.Windows.Forms.TreeNode advancedNode = new System.Windows.Forms.TreeNode("Advanced");
            this.treeView = new TreeViewEx();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Margin = new System.Windows.Forms.Padding(0);
            this.treeView.Name = "treeView";
            generalPropertiesNode.Name = "GeneralPropertiesNode";
            generalPropertiesNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            generalPropertiesNode.Text = "General Properties";
            customAttributesNode.Name = "CustomAttributesNode";
            customAttributesNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            customAttributesNode.Text = "Custom Attributes";
            generalNode.Name = "GeneralNode";
            generalNode.Text = "General";
            emailAddressesNode.Name = "EmailAddressesNode";
            emailAddressesNode.Text = "E-Mail Addresses";
            messagingRecordsManagementNode.Name = "MessagingRecordsManagementNode";
            messagingRecordsManagementNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            messagingRecordsManagementNode.Text = "Messaging Records Management";
            federatingSharingNode.Name = "FederatingSharingNode";
            federatingSharingNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            federatingSharingNode.Text = "Federating Sharing";
            storageQuotasNode.Name = "StorageQuotasNode";
            storageQuotasNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            storageQuotasNode.Text = "Storage Quotas";
            archiveQuotasNode.Name = "ArchiveQuotasNode";
            archiveQuotasNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            archiveQuotasNode.Text = "Archive Quotas";
            mailboxSettingsNode.Name = "MailboxSettingsNode";
            mailboxSettingsNode.Text = "Mailbox Settings";
            deliveryOptionsNode.Name = "DeliveryOptionsNode";
            deliveryOptionsNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            deliveryOptionsNode.Text = "Delivery Options";
            messageSizeRestrictionsNode.Name = "MessageSizeRestrictionsNode";
            messageSizeRestrictionsNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            messageSizeRestrictionsNode.Text = "Message Size Restrictions";
            messageDeliveryRestrictionsNode.Name = "MessageDeliveryRestrictionsNode";
            messageDeliveryRestrictionsNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            messageDeliveryRestrictionsNode.Text = "Message Delivery Restrictions";
            messageModerationNode.Name = "MessageModerationNode";
            messageModerationNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            messageModerationNode.Text = "Message Moderation";
            mailFlowSettingsNode.Name = "MailFlowSettingsNode";
            mailFlowSettingsNode.Text = "Mail Flow Settings";
            mailboxFeaturesNode.Name = "MailboxFeaturesNode";
            mailboxFeaturesNode.Text = "Mailbox Features";
            automaticRepliesNode.Name = "AutomaticRepliesNode";
            automaticRepliesNode.Text = "Automatic Replies";
            calendarSettingsNode.Name = "CalendarSettingsNode";
            calendarSettingsNode.Text = "Calendar Settings";
            mailboxRightsNode.Name = "MailboxRightsNode";
            mailboxRightsNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            mailboxRightsNode.Text = "Mailbox Rights";
            sendAsNode.Name = "SendAsNode";
            sendAsNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            sendAsNode.Text = "Send As";
            fullAccessNode.Name = "FullAccessNode";
            fullAccessNode.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            fullAccessNode.Text = "Full Access";
            mailboxSecurityNode.Name = "MailboxSecurityNode";
            mailboxSecurityNode.Text = "Mailbox Security";
            advancedNode.Name = "AdvancedNode";
            advancedNode.Text = "Advanced";
            this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            generalNode,
            emailAddressesNode,
            mailboxSettingsNode,
            mailFlowSettingsNode,
            mailboxFeaturesNode,
            automaticRepliesNode,
            calendarSettingsNode,
            mailboxSecurityNode,
            advancedNode});
            this.treeView.Size = new System.Drawing.Size(430, 348);
            this.treeView.TabIndex = 0;
            // 
            // ControlView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ControlView";
            this.Size = new System.Drawing.Size(430, 348);
            this.ResumeLayout(false);
        }

        #endregion

        private TreeViewEx treeView;
    }
}

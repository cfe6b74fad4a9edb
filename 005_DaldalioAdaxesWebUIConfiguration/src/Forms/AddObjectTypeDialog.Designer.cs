using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	internal partial class AddObjectTypeDialog
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AddObjectTypeDialog));
			this.titleLabel = new System.Windows.Forms.Label();
			this.objectTypeListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.showAllObjectTypesCheckBox = new System.Windows.Forms.CheckBox();
			this.addExtraButton = new System.Windows.Forms.Button();
			this.separatorLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.Name = "titleLabel";
			// 
			// objectTypeListView
			// 
			resources.ApplyResources(this.objectTypeListView, "objectTypeListView");
			this.objectTypeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.objectTypeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.objectTypeListView.MultiSelect = false;
			this.objectTypeListView.Name = "objectTypeListView";
			this.objectTypeListView.OwnerDraw = true;
			this.objectTypeListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.objectTypeListView.SortItems = true;
			this.objectTypeListView.UseCompatibleStateImageBehavior = false;
			this.objectTypeListView.View = System.Windows.Forms.View.Details;
			this.objectTypeListView.ItemActivate += new System.EventHandler(this.okButton_Click);
			this.objectTypeListView.SelectedIndexChanged += new System.EventHandler(this.updateControlsEvent);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// showAllObjectTypesCheckBox
			// 
			resources.ApplyResources(this.showAllObjectTypesCheckBox, "showAllObjectTypesCheckBox");
			this.showAllObjectTypesCheckBox.Name = "showAllObjectTypesCheckBox";
			this.showAllObjectTypesCheckBox.UseVisualStyleBackColor = true;
			this.showAllObjectTypesCheckBox.Click += new System.EventHandler(this.showAllObjectTypesCheckBox_Click);
			// 
			// addExtraButton
			// 
			resources.ApplyResources(this.addExtraButton, "addExtraButton");
			this.addExtraButton.Name = "addExtraButton";
			this.addExtraButton.UseVisualStyleBackColor = true;
			this.addExtraButton.Click += new System.EventHandler(this.addExtraButton_Click);
			// 
			// separatorLabel
			// 
			resources.ApplyResources(this.separatorLabel, "separatorLabel");
			this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.separatorLabel.Name = "separatorLabel";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Ok;
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Text = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Cancel;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// AddObjectTypeDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.separatorLabel);
			this.Controls.Add(this.addExtraButton);
			this.Controls.Add(this.showAllObjectTypesCheckBox);
			this.Controls.Add(this.objectTypeListView);
			this.Controls.Add(this.titleLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddObjectTypeDialog";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.addObjectTypeDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label titleLabel;
		private Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView objectTypeListView;
		private System.Windows.Forms.CheckBox showAllObjectTypesCheckBox;
		private System.Windows.Forms.Button addExtraButton;
		private System.Windows.Forms.Label separatorLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ColumnHeader columnHeader1;
	}
}

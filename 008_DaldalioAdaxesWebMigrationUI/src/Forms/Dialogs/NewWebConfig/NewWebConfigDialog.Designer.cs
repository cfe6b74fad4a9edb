namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Dialogs.NewWebConfig
{
	partial class NewWebConfigDialog
	{
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		///  Clean up any resources being used.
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewWebConfigDialog));
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.displayNameLabel = new System.Windows.Forms.Label();
			this.displayNameTextBox = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.radioAllWebServers = new System.Windows.Forms.RadioButton();
			this.radioCurrentOnly = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			//
			// nameLabel
			//
			resources.ApplyResources(this.nameLabel, "nameLabel");
			this.nameLabel.Name = "nameLabel";
			//
			// nameTextBox
			//
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
			//
			// displayNameLabel
			//
			resources.ApplyResources(this.displayNameLabel, "displayNameLabel");
			this.displayNameLabel.Name = "displayNameLabel";
			//
			// displayNameTextBox
			//
			resources.ApplyResources(this.displayNameTextBox, "displayNameTextBox");
			this.displayNameTextBox.Name = "displayNameTextBox";
			//
			// buttonOK
			//
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// radioAllWebServers
			//
			resources.ApplyResources(this.radioAllWebServers, "radioAllWebServers");
			this.radioAllWebServers.Name = "radioAllWebServers";
			this.radioAllWebServers.TabStop = true;
			this.radioAllWebServers.UseVisualStyleBackColor = true;
			//
			// radioCurrentOnly
			//
			resources.ApplyResources(this.radioCurrentOnly, "radioCurrentOnly");
			this.radioCurrentOnly.Name = "radioCurrentOnly";
			this.radioCurrentOnly.TabStop = true;
			this.radioCurrentOnly.UseVisualStyleBackColor = true;
			//
			// NewWebConfigDialog
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.displayNameLabel);
			this.Controls.Add(this.displayNameTextBox);
			this.Controls.Add(this.radioAllWebServers);
			this.Controls.Add(this.radioCurrentOnly);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewWebConfigDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewWebConfigDialog_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Label displayNameLabel;
		private System.Windows.Forms.TextBox displayNameTextBox;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.RadioButton radioAllWebServers;
		private System.Windows.Forms.RadioButton radioCurrentOnly;
	}
}

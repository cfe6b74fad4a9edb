using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	public partial class AddActiveDirectoryObjectDialog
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
			this.components = new Container();
			var resources = new ComponentResourceManager(typeof(AddActiveDirectoryObjectDialog));
			this.objectDNLabel = new Label();
			this.informationIconLabel = new Daldalio.Adaxes.WinForms.Common.Controls.IconLabel();
			this.informationLabel = new Label();
			this.separatorLabel = new Label();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.dnExampleLink = new ViewExamplesLinkButton();
			this.dnTb = new TextBoxWithDnValueRef(components);
			SuspendLayout();
			// 
			// objectDNLabel
			// 
			resources.ApplyResources(this.objectDNLabel, "objectDNLabel");
			this.objectDNLabel.Name = "objectDNLabel";
			// 
			// informationIconLabel
			// 
			resources.ApplyResources(this.informationIconLabel, "informationIconLabel");
			this.informationIconLabel.Icon = Daldalio.Adaxes.WinForms.Common.Controls.IconLabel.IconType.Information;
			this.informationIconLabel.Name = "informationIconLabel";
			// 
			// informationLabel
			// 
			resources.ApplyResources(this.informationLabel, "informationLabel");
			this.informationLabel.Name = "informationLabel";
			// 
			// separatorLabel
			// 
			resources.ApplyResources(this.separatorLabel, "separatorLabel");
			this.separatorLabel.BorderStyle = BorderStyle.Fixed3D;
			this.separatorLabel.Name = "separatorLabel";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.Text = Strings.Ok;
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += okButton_Click;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Text = Strings.Cancel;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// dnExampleLink
			// 
			resources.ApplyResources(this.dnExampleLink, "dnExampleLink");
			this.dnExampleLink.LinkColor = System.Drawing.Color.FromArgb(100, 139, 203);
			this.dnExampleLink.Name = "dnExampleLink";
			this.dnExampleLink.TabStop = true;
			// 
			// dnTb
			// 
			resources.ApplyResources(this.dnTb, "dnTb");
			this.dnTb.Name = "dnTb";
			this.dnTb.ServiceSchema = null;
			// 
			// AddActiveDirectoryObjectDialog
			// 
			AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(this.cancelButton);
			Controls.Add(this.okButton);
			Controls.Add(this.separatorLabel);
			Controls.Add(this.informationLabel);
			Controls.Add(this.informationIconLabel);
			Controls.Add(this.dnExampleLink);
			Controls.Add(this.dnTb);
			Controls.Add(this.objectDNLabel);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AddActiveDirectoryObjectDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		private Label objectDNLabel;
		private Daldalio.Adaxes.WinForms.Common.Controls.IconLabel informationIconLabel;
		private Label informationLabel;
		private Label separatorLabel;
		private Button okButton;
		private Button cancelButton;
		private TextBoxWithDnValueRef dnTb;
		private ViewExamplesLinkButton dnExampleLink;
	}
}

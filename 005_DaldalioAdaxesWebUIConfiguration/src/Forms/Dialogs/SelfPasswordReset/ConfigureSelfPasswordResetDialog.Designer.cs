using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SelfPasswordReset {

	/// <summary> Configure self password reset functionality form. </summary>
	internal sealed class ConfigureSelfPasswordResetDialog : System.Windows.Forms.Form {
		/// <summary> Required designer variable. </summary>
		private System.ComponentModel.IContainer components = null;

		private ConfigureSelfPasswordResetView view;

		/// <summary> Constructor. </summary>
		public ConfigureSelfPasswordResetDialog() {
			InitializeComponent();
			InitControls();
		}

		private void InitControls() {
			AcceptButton = view.OkButton;
			CancelButton = view.CancelButton;
		}

		internal void SetData(WebInterfacePasswordSelfServiceComponentSettings data) {
			view.SetData(data);
		}

		internal void GetDataFromControls(WebInterfacePasswordSelfServiceComponentSettings data) {
			view.GetDataFromControls(data);
		}

		/// <summary> Clean up any resources being used. </summary>
		/// <param name="disposing">
		/// true if managed resources should be disposed; otherwise, false.
		/// </param>
		protected override void Dispose (bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureSelfPasswordResetDialog));
			this.view = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SelfPasswordReset.ConfigureSelfPasswordResetView();
			this.SuspendLayout();
			// 
			// view
			// 
			resources.ApplyResources(this.view, "view");
			this.view.Name = "view";
			// 
			// ConfigureSelfPasswordResetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.view);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ConfigureSelfPasswordResetDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
	}
}

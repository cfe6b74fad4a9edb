/*
 * Modal dialog that hosts a brute-force protection settings view in a panel and forwards the data
 * methods to it. Callers load settings with SetData and, after OK, copy the edits back with
 * GetDataFromControls. Closing with OK is blocked while the view reports invalid input.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection
{
	/// <summary>
	/// Dialog to configure settings of brute force protection.
	/// </summary>
	internal class ConfigureBruteForceProtectionDialog : Form
	{
		internal ConfigureBruteForceProtectionDialog()
		{
			InitializeComponent();
			InitControls();
		}

		#region Initialization

		private void InitControls()
		{
			Icon = ResourceRetriever.GetIconResource("Application.ico");
			// Uses the view's own buttons, so Enter and Escape trigger them.
			this.AcceptButton = view.OkButton;
			this.CancelButton = view.CancelButton;
		}

		#endregion Initialization

		#region Public methods

		/// <summary>
		/// Sets the data to be shown.
		/// </summary>
		internal void SetData(WebInterfaceBruteForceProtectionSettings data, IAdmServiceSchema schema)
		{
			view.SetData(data, schema);
		}

		/// <summary>
		/// Updates the data with the data that has been entered by the user.
		/// </summary>
		internal void GetDataFromControls(WebInterfaceBruteForceProtectionSettings data)
		{
			view.GetDataFromControls(data);
		}

		#endregion Public methods

		#region Events

		/// <summary>
		/// Closing by any means other than OK skips validation. With OK and invalid input, the view
		/// shows its error and the dialog stays open.
		/// </summary>
		private void ConfigureBruteForceProtectionDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			if (view.IsValid())
			{
				return;
			}
			view.ShowError();
			e.Cancel = true;
		}

		#endregion Events

		#region Auto-generated

		private IContainer components;
		private System.Windows.Forms.Panel panel;
		private ConfigureBruteForceProtectionView view;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"> true if managed resources should be disposed;
		/// otherwise, false. </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigureBruteForceProtectionDialog));
			this.panel = new System.Windows.Forms.Panel();
			this.view = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection.ConfigureBruteForceProtectionView();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			//
			resources.ApplyResources(this.panel, "panel");
			this.panel.Controls.Add(this.view);
			this.panel.Name = "panel";
			// 
			// view
			//
			resources.ApplyResources(this.view, "view");
			this.view.Name = "view";
			// 
			// ConfigureBruteForceProtectionDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ConfigureBruteForceProtectionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigureBruteForceProtectionDialog_FormClosing);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion Auto-generated
	}
}

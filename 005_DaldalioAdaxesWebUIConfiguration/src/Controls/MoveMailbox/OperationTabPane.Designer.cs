using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
	partial class OperationTabPane
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True, if the managed resources should be disposed, otherwise false.</param>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationTabPane));
			this.label = new System.Windows.Forms.Label();
			this.view = new Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.View();
			this.SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// view
			// 
			resources.ApplyResources(this.view, "view");
			this.view.Name = "view";
			// 
			// OperationTabPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.view);
			this.Controls.Add(this.label);
			this.Name = "OperationTabPane";
			this.ResumeLayout(false);

		}
		#endregion

		private Label label;
		private View view;
	}
}

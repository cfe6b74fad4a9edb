#region

using System;
using System.Windows.Forms;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// LinkLabel control that that allows link navigation with space key pressed.
	/// </summary>
	internal class SpaceClickLinkLabel : LinkLabel
	{
		private System.ComponentModel.IContainer components;

		public SpaceClickLinkLabel()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		// This member overrides Control.OnPaint.
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Call the OnPaint method of the base class.
			base.OnPaint(pe);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (null == e)
			{
				return;
			}

			// A space with no modifier keys raises Click, not LinkClicked, so handlers have to
			// listen to Click; Handled keeps the key from reaching the base control.
			if ((int)Control.ModifierKeys == 0 && e.KeyChar == ' ')
			{
				e.Handled = true;
				OnClick(EventArgs.Empty);
			}
			else
			{
				base.OnKeyPress(e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}

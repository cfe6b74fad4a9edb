using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace Daldalio.Adaxes.WinForms.Common.Controls
{
	/// <summary>
	/// <see cref="ToolStripMenuItem"/> that remembers the control that issued opening of menu.
	/// </summary>
	public class ToolStripMenuItemEx : ToolStripMenuItem
	{
		#region Native methods

		/// <summary>
		/// Retrieves the handle to the control that has the keyboard focus.
		/// </summary>
		/// <returns></returns>
		[DllImport("user32.dll")]
		internal static extern IntPtr GetFocus();

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolStripMenuItemEx"/> class.
		/// </summary>
		public ToolStripMenuItemEx()
		{
			// Shows the shortcut that subclasses assign next to the item's text.
			ShowShortcutKeys = true;
			Click += ToolStripMenuItemEx_Click;
		}

		/// <summary>
		/// Gets the control owner of context menu.
		/// </summary>
		protected Control SourceControl
		{
			get
			{
				var owner = Owner as ContextMenuStrip;

				// Items not hosted in a context menu have no source control, so this gives null.
				if (owner == null)
				{
					return null;
				}

				// When the menu reports no source control, the control holding keyboard focus is
				// used instead.
				if (owner.SourceControl == null)
				{
					return GetFocusedControl();
				}
				return owner.SourceControl;
			}
		}

		
		/// <summary>
		/// Finds out the focused control.
		/// </summary>
		/// <returns></returns>
		protected Control GetFocusedControl()
		{
			Control focusedControl = null;

			IntPtr focusedHandle = GetFocus();
			// GetFocus returns zero when no window of this thread has focus; the result is then
			// null.
			if (focusedHandle != IntPtr.Zero)
			{
				// Gives null if the handle does not belong to a Windows Forms control.
				focusedControl = Control.FromHandle(focusedHandle);
			}
			return focusedControl;
		}

		/// <summary>
		/// Handles the Click event of the ToolStripMenuItemEx control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ToolStripMenuItemEx_Click(object sender, EventArgs e)
		{
		}
	}
}

using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Panel that shows an error message in place of its content
	/// when an error message is set.
	/// </summary>
	public class ErrorablePanel : Panel, IErrorablePanel
	{
		/// <summary>
		/// Holds the normal content; hidden whenever an error message is set, so callers add their
		/// controls here rather than to this panel.
		/// </summary>
		private Panel contentPanel;
		private ErrorMessagePanel errorPanel;

		#region IErrorablePanel Members

		/// <summary>
		/// Gets or sets the text displayed by the error panel.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				EnsureChildControls();
				return errorPanel.ErrorMessage;
			}
			set
			{
				EnsureChildControls();
				errorPanel.ErrorMessage = value;

				// An empty or null message restores the content; any other value hides it and
				// shows only the error panel.
				if (string.IsNullOrEmpty(value))
				{
					contentPanel.Visible = true;
					errorPanel.Visible = false;
				}
				else
				{
					contentPanel.Visible = false;
					errorPanel.Visible = true;
				}
			}
		}

		#endregion

		#region Child Controls Management

		/// <summary>
		/// Gets the panel containing all content.
		/// </summary>
		public Panel ContentPanel
		{
			get
			{
				EnsureChildControls();
				return contentPanel;
			}
		}

		#endregion

		#region Event Handlers

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Control state keeps the error message across postbacks even when view state is
			// disabled.
			Page.RegisterRequiresControlState(this);
			EnsureChildControls();
		}

		protected override void CreateChildControls()
		{
			contentPanel = new Panel();
			Controls.Add(contentPanel);

			errorPanel = new ErrorMessagePanel();
			Controls.Add(errorPanel);

			errorPanel.Visible = false;
		}

		protected override object SaveControlState()
		{
			// Returns null for no message so nothing is stored, and LoadControlState then leaves
			// the content visible.
			if (string.IsNullOrEmpty(ErrorMessage))
			{
				return null;
			}

			return ErrorMessage;
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				ErrorMessage = (string)savedState;
			}
		}

		#endregion
	}
}

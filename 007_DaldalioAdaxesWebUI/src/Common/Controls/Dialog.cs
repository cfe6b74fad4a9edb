using System;
using System.ComponentModel;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a dialog window with OK and Cancel buttons. The client component posts the dialog
	/// back when OK is pressed, which raises <see cref="OkClick"/> on the server.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/Dialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.Dialog")]
	public class Dialog : DialogBase, IDialog, IPostBackEventHandler
	{
		private static readonly object okClickEventKey = new object();

		/// <summary>
		/// Occurs when the OK button of the dialog is pressed.
		/// </summary>
		public event EventHandler OkClick
		{
			add { this.Events.AddHandler(okClickEventKey, value); }
			remove { this.Events.RemoveHandler(okClickEventKey, value); }
		}

		/// <summary>
		/// Text of the OK button.
		/// </summary>
		[ClientPropertyName("okButtonText")]
		[Localizable(true)]
		[DefaultValue("")]
		[ClientProperty]
		public string OkButtonText
		{
			get { return ViewStateAccessor.GetValue("okButtonText", string.Empty); }
			set { ViewStateAccessor.SetValue("okButtonText", value); }
		}

		/// <summary>
		/// Text of the Cancel button.
		/// </summary>
		[ClientPropertyName("cancelButtonText")]
		[Localizable(true)]
		[DefaultValue("")]
		[ClientProperty]
		public string CancelButtonText
		{
			get { return ViewStateAccessor.GetValue("cancelButtonText", string.Empty); }
			set { ViewStateAccessor.SetValue("cancelButtonText", value); }
		}

		/// <summary>
		/// Raises the <see cref="OkClick"/> event.
		/// </summary>
		protected virtual void OnOkClick(EventArgs args)
		{
			EventHandler handler = (EventHandler)this.Events[okClickEventKey];
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Handles the postback the client component makes when OK is pressed.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			OnOkClick(EventArgs.Empty);
		}
	}
}

using System;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using HtmlUtils = Daldalio.Adaxes.Web.Utils.HtmlUtils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A send SMS dialog: an OK/Cancel dialog holding the <see cref="SmsTextEditor"/> in which the
	/// text of the message is typed.
	/// </summary>
	public class SendSmsDialog : Dialog, ISendSmsDialog
	{
		private const string cssClass = "sendSmsDlg";

		private SmsTextEditor textEditor;

		/// <summary>
		/// Gets the editor of the message text.
		/// </summary>
		public SmsTextEditor TextEditor
		{
			get
			{
				EnsureChildControls();

				return textEditor;
			}
		}

		ISmsTextEditor ISendSmsDialog.TextEditor
		{
			get { return TextEditor; }
		}

		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		protected override void PopulateContentPanel()
		{
			textEditor = new SmsTextEditor();
			textEditor.ID = "SmsTextEditor";
			ContentPanel.Controls.Add(textEditor);

			// A title set in markup is kept.
			if (string.IsNullOrEmpty(Title))
			{
				Title = global::Resources.Strings.SendSms;
			}
		}
	}
}

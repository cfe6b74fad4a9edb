namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System;
	using System.ComponentModel;
	using System.Text;
	using System.Web.UI;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.Utils;

	/// <summary>
	/// Viewer for help messages recieved from Exchange.
	/// </summary>
	[RequiredScript(typeof(DialogBase))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ExchangeMessageViewer.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ExchangeMessageViewer")]
	public class ExchageMessageViewer : ScriptControlBase, INamingContainer
	{
		/// <summary>
		/// CSS-class that is reflected in static resources.
		/// </summary>
		private const string DefaultCssClass = "exchangeMessageViewer";

		/// <summary>
		/// CSS-class for the icon link.
		/// </summary>
		private const string LinkCssClass = "exchangeMessageViewer-link";

		/// <summary>
		/// CSS-class for the module dialog.
		/// </summary>
		private const string MessageViewerDialogCssClass = "exchangeMessageViewer-dialog";

		private HyperLink link;

		private Image icon;

		private string[] messages;

		private MessageViewerDialog dialog;

		/// <summary>
		/// Creates child controls for the current instance of the <see cref="ExchageMessageViewer"/> class.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			link = new HyperLink();
			link.ID = "IconLink";
			Controls.Add(link);
			// An empty script URL keeps the link from navigating, leaving the click to the client
			// script.
			link.NavigateUrl = "javascript:{}";
			link.CssClass = LinkCssClass;

			icon = new Image();
			link.Controls.Add(icon);

			dialog = new MessageViewerDialog();
			Controls.Add(dialog);

			dialog.DialogWidth = 400;
			dialog.DialogHeight = 300;
			dialog.CssClass = MessageViewerDialogCssClass;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The link icon and every message row use the same type icon. An unknown type yields
			// an empty URL.
			icon.ImageUrl = GetIconUrl(MessageType);
			// A null or empty Messages array hides the link on the client, so no dialog can be
			// opened.
			if (messages != null)
			{
				if (messages.Length > 0)
				{
					// Messages are added at PreRender, after Messages was set. They are not kept
					// in view state, so they must be assigned again on every request.
					foreach (string message in messages)
					{
						dialog.AddMessage(message, GetIconUrl(MessageType));
					}
				}
				else
				{
					link.ClientVisible = false;
				}
			}
			else
			{
				link.ClientVisible = false;
			}
		}

		/// <summary>
		/// Builds the script descriptor.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);
			// This passes the client script the folder that holds the message icons.
			descriptor.AddProperty("iconPath", ResolveClientUrl("~/Images/InfoMessageIcons/"));
		}

		/// <summary>
		/// When overridden in a derived class, gets the HTML tag key that is associated with the
		/// control.
		///             </summary>
		/// <value></value>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> values.</returns>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Builds the CSS class.
		/// </summary>
		/// <param name="cssClassBuilder">The CSS class builder.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			// "inline-block" lets the viewer sit on the same line as surrounding text.
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
		}


		/// <summary>
		/// Gets or sets the tool tip that is displayed when the mouse pointer it positioned over the control.
		/// </summary>
		public override string ToolTip
		{
			get
			{
				EnsureChildControls();
				return link.ToolTip;
			}
			set
			{
				EnsureChildControls();
				link.ToolTip = value;
			}
		}

		/// <summary>
		/// Sets the dialog title of this message viewer.
		/// </summary>
		public string DialogTitle
		{
			set
			{
				// DialogTitle is write-only and is stored on the child dialog, so the child
				// controls are built first.
				EnsureChildControls();
				dialog.Title = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the message.
		/// This property determines which mesages are being shown in the list.
		/// Id of this property is 'exchangeMessageType' on the client-side.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("exchangeMessageType")]
		public ExchangeMessageType MessageType
		{
			get
			{
				// When the type is unset it defaults to Information, which shows the info icon.
				return ViewStateAccessor.GetValue("exchangeMessageType", ExchangeMessageType.Information);
			}
			set
			{
				ViewStateAccessor.SetValue("exchangeMessageType", value);
			}
		}

		/// <summary>
		/// Gets or sets the messages to be shown when clients click on a link/a message icon.
		/// </summary>
		public string[] Messages
		{
			get
			{
				return messages;
			}
			set
			{
				messages = value;
			}
		}

		/// <summary>
		/// Gets the icon URL according to the specified message type.
		/// </summary>
		/// <param name="msgType">Message type.</param>
		/// <returns>URL for the corresponding icon.</returns>
		private static string GetIconUrl(ExchangeMessageType msgType)
		{
			switch (msgType)
			{
				case ExchangeMessageType.Error:
					return CommonImages.BuildMessageTypeIconUrl("error.small.png");
				case ExchangeMessageType.Information:
					return CommonImages.BuildMessageTypeIconUrl("info.small.png");
				case ExchangeMessageType.Warning:
					return CommonImages.BuildMessageTypeIconUrl("warning.small.png");
				default:
					// An unrecognized type returns an empty string, which leaves the image without
					// a source.
					return string.Empty;
			}
		}

		/// <summary>
		/// A modal popup dialog displaying a list of messages.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.MessageViewerDialog")]
		private class MessageViewerDialog : DialogBase
		{
			/// <summary>
			/// CSS-class that is reflected in static resources.
			/// </summary>
			private const string DefaultCssClass = "messageViewerDlg";

			/// <summary>
			/// CSS-class for the table displaying messages.
			/// </summary>
			private const string MessageTableCssClass = "messageViewerDlg-table";

			/// <summary>
			/// CSS-class for a cell containing an icon.
			/// </summary>
			private const string IconCellCssClass = "messageViewerDlg-iconCell";

			/// <summary>
			/// CSS-class for a message cell.
			/// </summary>
			private const string MessageCellCssClass = "messageViewerDlg-msgCell";

			/// <summary>
			/// Table displaying messages.
			/// </summary>
			private Table messageTable;

			/// <summary>
			/// Populates the content panel.
			/// </summary>
			protected override void PopulateContentPanel()
			{
				base.PopulateContentPanel();
				messageTable = new Table();
				ContentPanel.Controls.Add(messageTable);
				messageTable.CssClass = MessageTableCssClass;
			}

			/// <summary>
			/// Builds the CSS class.
			/// </summary>
			/// <param name="cssClassBuilder">The CSS class builder.</param>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
				HtmlUtils.AddCssClass(cssClassBuilder, "exchangeDlg");
			}

			/// <summary>
			/// Gets or sets the text on the OK button.
			/// </summary>
			/// <value>The text on the OK button.</value>
			[ClientPropertyName("okButtonText")]
			[DefaultValue("")]
			[Localizable(true)]
			[ClientProperty]
			public string OkButtonText
			{
				get
				{
					return ViewStateAccessor.GetValue<string>("okButtonText", string.Empty);
				}
				set
				{
					ViewStateAccessor.SetValue<string>("okButtonText", value);
				}
			}

			/// <summary>
			/// Adds the message.
			/// </summary>
			/// <param name="message">The message.</param>
			/// <param name="imageUrl">The image URL.</param>
			public void AddMessage(string message, string imageUrl)
			{
				// AddMessage can be called before the dialog builds its content, so the table is
				// created first to avoid a null reference.
				EnsureChildControls();
				TableRow row = new TableRow();
				messageTable.Rows.Add(row);

				System.Web.UI.WebControls.TableCell iconCell = new System.Web.UI.WebControls.TableCell();
				row.Cells.Add(iconCell);
				iconCell.CssClass = IconCellCssClass;

				Image image = new Image();
				iconCell.Controls.Add(image);
				image.ImageUrl = imageUrl;

				System.Web.UI.WebControls.TableCell messageCell = new System.Web.UI.WebControls.TableCell();
				row.Cells.Add(messageCell);
				// The message is assigned as cell Text, which is written out as HTML, so any
				// markup inside a message is rendered rather than shown as text.
				messageCell.Text = message;
				messageCell.CssClass = MessageCellCssClass;
			}
		}
	}
}

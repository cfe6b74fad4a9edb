/*
 * Base for a read-only text box whose value is edited through a dialog. It renders one table row:
 * a hidden input holding Value, a read-only text input showing the derived DisplayValue, and Edit
 * and Clear image buttons. The hidden input is named with UniqueID, so on postback LoadPostData
 * finds its value under that key and stores it in view state. RegisterScriptBlock publishes the
 * button image URLs to client script once per page, and Render registers the script descriptors
 * before writing markup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/DialogTextBox.js")]
	[ScriptBlockProvider("RegisterScriptBlock")]
	[ValidationProperty("Value")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class DialogTextBox : ScriptControlBase, IPostBackDataHandler
	{
		/// <summary>
		/// Name of the resource that contains the button image used for the Edit button.
		/// </summary>
		internal const string EditButtonResourceName = @"Daldalio.Adaxes.Web.UI.Common.Controls.Resources.DialogTextBox.edit.png";

		/// <summary>
		/// Name of the resource that contains the button image used for the Clear button.
		/// </summary>
		internal const string ClearButtonResourceName = @"Daldalio.Adaxes.Web.UI.Common.Controls.Resources.DialogTextBox.clear.png";

		/// <summary>
		/// Text shown to the user, computed by derived classes; only Value is posted back.
		/// </summary>
		protected abstract string DisplayValue
		{
			get;
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			if (postCollection == null)
			{
				throw new ArgumentNullException("postCollection");
			}

			// ConvertPostBackValue lets a derived class normalize the raw posted text before the
			// comparison.
			string value = ConvertPostBackValue(postCollection[postDataKey]);
			// Ordinal comparison makes any difference, including case, count as a change.
			if (!StringComparer.Ordinal.Equals(value, Value))
			{
				Value = value;
				return true; // haven't fired post data change event
			}

			return false;
		}

		/// <summary>
		/// Empty, so a changed value raises no server-side change event.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{}

		[ClientProperty]
		[DefaultValue("")]
		[ClientPropertyName("dialogTitle")]
		[Localizable(true)]
		public string DialogTitle
		{
			get
			{
				return ViewStateAccessor.GetValue("DialogTitle", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("DialogTitle", value);
			}
		}

		public virtual string Value
		{
			get
			{
				return ViewStateAccessor.GetValue("Value", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("Value", value);
			}
		}

		/// <summary>
		/// The registration check means repeated calls on one page emit the block only once.
		/// </summary>
		public static void RegisterScriptBlock(ClientScriptManager clientScriptManager)
		{
			if (clientScriptManager == null)
			{
				throw new ArgumentNullException("clientScriptManager");
			}

			if (clientScriptManager.IsClientScriptBlockRegistered(typeof(DialogTextBox), "DialogTextBoxScriptBlock"))
			{
				return;
			}

			var keyValues = new Dictionary<string, string>();
			keyValues.Add("editImgUrl", clientScriptManager.GetWebResourceUrl(typeof(DialogTextBox), EditButtonResourceName));
			keyValues.Add("clearImgUrl", clientScriptManager.GetWebResourceUrl(typeof(DialogTextBox), ClearButtonResourceName));

			var sb = new StringBuilder();
			var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			// The result is a global variable holding a JSON object with editImgUrl and
			// clearImgUrl keys, which client script can read.
			sb.Append("var Daldalio$Adaxes$DialogTextBox = ");
			sb.Append(serializer.Serialize(keyValues));
			sb.Append(";");

			clientScriptManager.RegisterClientScriptBlock(
				typeof(DialogTextBox),
				"DialogTextBoxScriptBlock",
				sb.ToString(),
				true);
		}

		protected virtual string ConvertPostBackValue(string value)
		{
			return value;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			if (!DesignMode)
			{
				// Script descriptors are registered only outside the designer, and doing so
				// requires a ScriptManager on the page.
				EnsureScriptManager();
				ScriptManager.GetCurrent(Page).RegisterScriptDescriptors(this);
			}

			writer.WriteBeginTag("table");
			writer.WriteAttribute("id", ClientID);
			writer.WriteAttribute("cellpadding", "0");
			writer.WriteAttribute("cellspacing", "0");
			if (!string.IsNullOrEmpty(CssClass))
			{
				writer.WriteAttribute("class", CssClass);
			}
			writer.Write(HtmlTextWriter.TagRightChar);

			writer.WriteBeginTag("tr");
			writer.Write(HtmlTextWriter.TagRightChar);

			// Cells are written in order: text box, Edit button, then Clear button. The numbers
			// passed are the image width and height in pixels.
			WriterTextBoxCell(writer);

			WriteButtonCell(
				writer,
				Page.ClientScript.GetWebResourceUrl(typeof(DialogTextBox), EditButtonResourceName),
				19, 18, global::Resources.Strings.Edit);

			WriteButtonCell(
				writer,
				Page.ClientScript.GetWebResourceUrl(typeof(DialogTextBox), ClearButtonResourceName),
				17, 18, global::Resources.Strings.Clear);

			writer.WriteEndTag("tr");
			writer.WriteEndTag("table");
		}

		private void WriterTextBoxCell(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("td");
			writer.Write(HtmlTextWriter.TagRightChar);

			writer.WriteBeginTag("input");
			writer.WriteAttribute("type", "hidden");
			writer.WriteAttribute("name", UniqueID);
			// The value is HTML-encoded so quotes inside it cannot break the attribute.
			writer.WriteAttribute("value", Value, true);
			writer.Write(HtmlTextWriter.SelfClosingTagEnd);

			// This visible input has no name, so the browser does not post it; only the hidden
			// input carries Value back.
			writer.WriteBeginTag("input");
			writer.WriteAttribute("type", "text");
			writer.WriteAttribute("readonly", "readonly");
			writer.WriteAttribute("value", DisplayValue, true);
			if (!Enabled)
			{
				writer.WriteAttribute("disabled", "disabled");
			}
			writer.Write(HtmlTextWriter.SelfClosingTagEnd);

			writer.WriteEndTag("td");
		}

		private void WriteButtonCell(HtmlTextWriter writer, string url, int width, int height, string title)
		{
			writer.WriteBeginTag("td");
			writer.Write(HtmlTextWriter.TagRightChar);

			writer.WriteBeginTag("a");
			// An empty script block as href keeps the link clickable without navigating.
			writer.WriteAttribute("href", "javascript:{}");
			if (!Enabled)
			{
				// Hidden with visibility rather than removed, so the buttons still take up their
				// space in the layout.
				writer.WriteAttribute("style", "visibility:hidden;");
			}
			writer.Write(HtmlTextWriter.TagRightChar);

			writer.WriteBeginTag("img");
			// With a null value only the attribute name is written; the equals sign and the
			// URL-encoded address are then written by hand.
			writer.WriteAttribute("src", null);
			writer.Write("=\"");
			writer.WriteEncodedUrl(url);
			writer.Write("\"");
			writer.WriteAttribute("width",  width.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttribute("height", height.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttribute("alt", title);
			writer.WriteAttribute("title", title);
			writer.WriteAttribute("border", "0");
			writer.Write(HtmlTextWriter.SelfClosingTagEnd);

			writer.WriteEndTag("a");
			writer.WriteEndTag("td");
		}
	}
}

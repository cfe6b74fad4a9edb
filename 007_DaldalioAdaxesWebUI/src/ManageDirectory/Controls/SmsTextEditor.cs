/*
 * Builds a div-based editor for SMS text: a header with a title and a live character count, a
 * multi-line text box, and a footer with an insert-random-code link and an example label.
 * CreateChildControls builds the tree lazily, and the Text and Title accessors call
 * EnsureChildControls first, so they work before the tree exists. Render refreshes the character
 * count from the text box just before output. MessageMaxLength is kept in view state, defaults to
 * 160, and is exposed to the client script component as messageMaxLength, while the ISmsTextEditor
 * members forward to the public properties.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;

using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>Represents the SMS text editor.</summary>
	[RequiredScript(typeof(CommonScripts))]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ValidationProperty("Text")]
	[ClientScriptComponentType("Daldalio.Adaxes.SmsTextEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SmsTextEditor.js")]
	public class SmsTextEditor : ScriptControlBase, INamingContainer, ISmsTextEditor
	{
		/// <summary>
		/// Class names for the container and child controls; the header and footer panels also get
		/// clear, and the link gets link.
		/// </summary>
		private const string defaultCssClass = "smsTxtEditor";
		private const string headerPanelCssClass = "smsTxtEditor-headerPnl";
		private const string titleLabelCssClass = "smsTxtEditor-titleLbl";
		private const string numCharsLabelCssClass = "smsTxtEditor-numChsLbl";
		private const string numCharsValueLabelCssClass = "smsTxtEditor-numChsValLbl";
		private const string textBoxPanelCssClass = "smsTxtEditor-tBoxPnl";
		private const string textBoxCssClass = "smsTxtEditor-tBox";
		private const string footerPanelCssClass = "smsTxtEditor-footerPnl";
		private const string randomCodePanelCssClass = "smsTxtEditor-randCodePnl";
		private const string randomCodeLinkCssClass = "smsTxtEditor-randCodeLnk";
		private const string exampleLabelCssClass = "smsTxtEditor-exampleLbl";
		/// <summary>
		/// Fallback for MessageMaxLength when view state holds no stored value.
		/// </summary>
		private const int messageMaxLength = 160;

		/// <summary>
		/// Assigned only in CreateChildControls, so they stay null until EnsureChildControls has
		/// run; every member that reads them calls it first.
		/// </summary>
		private Label titleLabel;
		private TextBox textBox;
		private Label numCharsValueLabel;

		#region ISmsTextEditor Members

		/// <summary>
		/// Explicit interface members forward to the public properties, so callers using
		/// ISmsTextEditor get the same lazy child creation and view-state storage.
		/// </summary>
		string ISmsTextEditor.Text
		{
			get
			{
				return this.Text;
			}
			set
			{
				this.Text = value;
			}
		}

		string ISmsTextEditor.Title
		{
			get
			{
				return this.Title;
			}
			set
			{
				this.Title = value;
			}
		}

		int ISmsTextEditor.MessageMaxLength
		{
			get
			{
				return this.MessageMaxLength;
			}
			set
			{
				this.MessageMaxLength = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>Creates the child controls.</summary>
		protected override void CreateChildControls()
		{
			// HEADER PANEL
			Panel headerPanel = new Panel();
			this.Controls.Add(headerPanel);
			headerPanel.CssClass = headerPanelCssClass + " clear";

			// SMS Text:
			titleLabel = new Label();
			headerPanel.Controls.Add(titleLabel);
			titleLabel.CssClass = SmsTextEditor.titleLabelCssClass;
			titleLabel.Text = global::Resources.ManageDirectoryStrings.SmsTextColon;

			// Num chars: _
			Label numCharsLabel = new Label();
			headerPanel.Controls.Add(numCharsLabel);
			numCharsLabel.CssClass = SmsTextEditor.numCharsLabelCssClass;
			numCharsLabel.Controls.Add(new LiteralControl(global::Resources.ManageDirectoryStrings.NumChars));
			numCharsValueLabel = new Label();
			numCharsLabel.Controls.Add(numCharsValueLabel);
			numCharsValueLabel.CssClass = SmsTextEditor.numCharsValueLabelCssClass;
			// Placeholder only: Render overwrites it, so the count reflects the text at render
			// time, including text set after the controls were created.
			numCharsValueLabel.Text = "0"; // populated during render

			// TEXTBOX
			Panel textBoxPanel = new Panel();
			this.Controls.Add(textBoxPanel);
			textBoxPanel.CssClass = textBoxPanelCssClass;

			textBox = new TextBox();
			// A fixed ID inside this naming container lets ASP.NET match the posted value back to
			// this text box on postback.
			textBox.ID = "TBox";
			textBoxPanel.Controls.Add(textBox);
			textBox.CssClass = SmsTextEditor.textBoxCssClass;
			textBox.TextMode = TextBoxMode.MultiLine;

			// FOOTER PANEL
			Panel footerPanel = new Panel();
			this.Controls.Add(footerPanel);
			footerPanel.CssClass = footerPanelCssClass + " clear";

			Panel randomCodePanel = new Panel();
			footerPanel.Controls.Add(randomCodePanel);
			randomCodePanel.CssClass = SmsTextEditor.randomCodePanelCssClass;

			HyperLink randomCodeLink = new HyperLink();
			randomCodePanel.Controls.Add(randomCodeLink);
			// The javascript:{} URL keeps a click from leaving the page.
			randomCodeLink.NavigateUrl = "javascript:{}";
			randomCodeLink.CssClass = SmsTextEditor.randomCodeLinkCssClass + " link";
			randomCodeLink.Text = global::Resources.ManageDirectoryStrings.InsertRandomCode;

			Label exampleLabel = new Label();
			footerPanel.Controls.Add(exampleLabel);
			exampleLabel.CssClass = SmsTextEditor.exampleLabelCssClass;
			exampleLabel.Text = global::Resources.ManageDirectoryStrings.SmsTextEditorExample;
		}

		/// <summary>Renders the control to the specified HTML writer.</summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the control content.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Render can be reached without the child controls having been built; without this
			// call textBox and numCharsValueLabel would be null.
			this.EnsureChildControls();

			// Counts UTF-16 chars, so "Code 123" shows 8, and a character outside the Basic
			// Multilingual Plane counts as 2.
			numCharsValueLabel.Text = textBox.Text.Length.ToString(CultureInfo.CurrentCulture);

			base.Render(writer);
		}

		/// <summary>Gets the HTML tag key used to create the container (<code>div</code>).</summary>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>Assembles the CSS class for the control into a string builder.</summary>
		/// <param name="cssClassBuilder">The string builder for assembling CSS class information.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			// Checked before the base call so a null builder fails with a named argument.
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			// Adds smsTxtEditor alongside whatever classes the base added.
			Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, SmsTextEditor.defaultCssClass);
		}

		#endregion

		#region Properties

		/// <summary>Gets or sets the text that is associated with the SMS text editor.</summary>
		public string Text
		{
			get
			{
				// Creating the children here lets callers set or read Text before the page builds
				// the control tree.
				this.EnsureChildControls();
				return textBox.Text;
			}
			set
			{
				this.EnsureChildControls();
				textBox.Text = value;
			}
		}

		/// <summary>Gets or sets the title of the SMS text editor.</summary>
		public string Title
		{
			get
			{
				// Reading before any set returns the localized default assigned in
				// CreateChildControls.
				this.EnsureChildControls();
				return titleLabel.Text;
			}
			set
			{
				this.EnsureChildControls();
				titleLabel.Text = value;
			}
		}

		/// <summary>Gets or sets the maximum message length.</summary>
		[ClientPropertyName("messageMaxLength")]
		[ClientProperty]
		public int MessageMaxLength
		{
			get
			{
				// With nothing stored this returns 160; the setter stores any int without a range
				// check, so zero or negative values reach the client as given.
				int value = ViewStateAccessor.GetValue<int>("MessageMaxLength", messageMaxLength);
				return value;
			}
			set
			{
				ViewStateAccessor.SetValue("MessageMaxLength", value);
			}
		}
		#endregion
	}
}

/*
 * Combines a text box with a button that inserts value references, and reports on references
 * already in a text. The button opens a property picker built from the stored schema and object
 * types, and the chosen property is inserted at or after the current selection. Layout is manual:
 * the framework does not scale the children, and on every rescale or resize the text box gets the
 * width left after the button, with the button placed to its right. The Configure methods set the
 * schema, the object types and single- or multi-line mode.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils.ValueReferences;


using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	internal class TextBoxWithValueRef : Panel
	{
		/// <summary>
		/// Unscaled pixel sizes; the layout methods multiply them by the horizontal scale factor.
		/// </summary>
		protected const int buttonWidth = 24;
		protected const int buttonIndent = 3;

		private IAdmServiceSchema serviceSchema;
		private ComponentResourceManager resources;
		private string[] objectTypes;

		public TextBoxWithValueRef()
			: base()
		{
			InitializeComponent();
		}
		public TextBoxWithValueRef(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public IAdmServiceSchema ServiceSchema
		{
			get
			{
				return serviceSchema;
			}
			set
			{
				serviceSchema = value;
			}
		}
		public TextBox EditBox
		{
			get
			{
				return textBox;
			}
		}
		public override string Text
		{
			get
			{
				return textBox.Text;
			}
			set
			{
				textBox.Text = value;
			}
		}

		/// <summary>
		/// Children are not auto-scaled; ScaleControl passes the factor to AdjustLayout, which
		/// resizes them itself.
		/// </summary>
		protected override bool ScaleChildren
		{
			get
			{
				return false;
			}
		}

		public void ConfigureAsSingleLine(IAdmServiceSchema schema, params string[] objectTypesArg)
		{
			this.serviceSchema = schema;
			// Copies the array so later changes by the caller have no effect; a null argument
			// becomes an empty list.
			this.objectTypes = (objectTypesArg ?? new string[0]).ToArray();

			this.EditBox.Multiline = false;
			this.EditBox.AcceptsReturn = false;
		}
		public void ConfigureAsMultiLine(IAdmServiceSchema schema, params string[] objectTypesArg)
		{
			this.serviceSchema = schema;
			this.objectTypes = (objectTypesArg ?? new string[0]).ToArray();

			this.EditBox.Multiline = true;
			this.EditBox.AcceptsReturn = true;
		}

		public int GetFirstValueRefErrorPos()
		{
			// The text is trimmed first, so the returned position counts from the first non-blank
			// character, not from the raw text.
			string s = textBox.Text.Trim();
			return GetFirstValueRefErrorPos(s);
		}

		public static int GetFirstValueRefErrorPos(string text)
		{
			return DNEditorValidator.GetFirstValueRefErrorPos(text);
		}

		/// <summary>
		/// Null or empty text returns false without parsing.
		/// </summary>
		public static bool ContainsValueReferences(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			ValueReferenceExpression expr = new ValueReferenceExpression(text);
			int count = expr.FindAllValueReferences().Count;
			bool success = (count > 0);
			return success;
		}

		#region Value References

		private void valueRefButton_Click(object sender, EventArgs e)
		{
			// objectTypes is null until a Configure method runs; AddProperty turns null into an
			// empty array.
			AddProperty(textBox, this.serviceSchema, objectTypes);
		}

		internal static void AddProperty(TextBox textBox, IAdmServiceSchema serviceSchema, params string[] objectTypes)
		{
			// The picker hides binary properties, shows aliases and virtual properties, and always
			// lists adm-ProtectedFromDeletion. Text changes only when the user confirms.
			using (AddPropertyDialog dlg = new AddPropertyDialog(serviceSchema))
			{
				dlg.Text = Strings.InsertValueReferenceDialogCaption;
				dlg.Title = Strings.InsertValueReferenceDialogTitle;
				dlg.Icon = ResourceRetriever.GetIconResource("InsertPropRefButton.ico");
				dlg.ShowBinary = false;
				dlg.ShowAliases = true;
				dlg.ShowVirtualProperties = true;
				dlg.ObjectTypes = (objectTypes ?? new string[0]).ToArray();
				dlg.ForceShowPropertiesByDefault.Add("adm-ProtectedFromDeletion");

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					InsertValueReference(textBox, dlg.PropertyName);
				}
			}
		}

		/// <summary>
		/// Parses the current text into one token per position and checks the low four bits of the
		/// first and last selected tokens. If they match the accepted values, the parse is redone
		/// on the text with the selection removed and the insertion point stays put, so the paste
		/// replaces the selection. Otherwise the point moves past the selection.
		/// InsertValueReferenceAt may move the point further. If it differs from the caret, the
		/// caret moves there with no selection before pasting. The inserted reference is then
		/// selected.
		/// </summary>
		internal static void InsertValueReference(TextBox textBox, string propertyName)
		{
			Adsi.ValueReferences.AdmValueReferenceExpression expr =
				new Adsi.ValueReferences.AdmValueReferenceExpression();
			uint[] tokens = expr.ParseExpression(textBox.Text);

			int selectionStartPos = textBox.SelectionStart;
			int selectionLength = textBox.SelectionLength;

			// A caret at or beyond the token count skips the check and inserts at the caret.
			if (selectionStartPos < tokens.Length)
			{
				uint firstSelTokenInfo = tokens[selectionStartPos] & 0x0F;
				uint lastSelTokenInfo = tokens[selectionStartPos + Math.Max(selectionLength - 1, 0)] & 0x0F;

				if (((firstSelTokenInfo == 0u) || (firstSelTokenInfo == 1u)) &&
					(lastSelTokenInfo == 0u))
				{
					expr.ParseExpression(textBox.Text.Remove(selectionStartPos, selectionLength));
				}
				else
				{
					selectionStartPos += selectionLength;
				}
			}
			// Format and mode are left unset, so the reference holds only the property name.
			ValueReference valueRef = new ValueReference(
				propertyName, 
				null, //format
				null);//mode

			string propString = valueRef.ToString();
			expr.InsertValueReferenceAt(ref selectionStartPos, propString);
			if (selectionStartPos != textBox.SelectionStart)
			{
				textBox.SelectionStart = selectionStartPos;
				textBox.SelectionLength = 0; // deselect
			}
			textBox.Paste(propString);
			textBox.SelectionStart = selectionStartPos;
			textBox.SelectionLength = propString.Length;
			textBox.Focus();
		}

		#endregion Value References


		#region Layout

		/// <summary>
		/// Example at factor 1 and width 200: the text box gets 200 - 24 - 3 = 173, and the button
		/// sits at x 176 with width 24, matching the text box's top and height.
		/// </summary>
		protected virtual void AdjustLayout(SizeF factor)
		{
			textBox.Size = new Size(
				(int) (this.Size.Width - buttonWidth * factor.Width - buttonIndent * factor.Width),
				this.Size.Height);

			valueRefButton.Location = new Point((int)
				(textBox.Size.Width + buttonIndent * factor.Width));

			valueRefButton.Size = new Size((int) (buttonWidth * factor.Width), textBox.Size.Height);
			valueRefButton.Top = textBox.Top;
			valueRefButton.Height = textBox.Height;
		}

		/// <summary>
		/// Scales the panel's own bounds first, so AdjustLayout works from the new width.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			this.AdjustLayout(factor);
		}

		/// <summary>
		/// Resizes use factor 1 because the pixel constants need no further scaling then.
		/// </summary>
		private void textBoxWithValueRef_SizeChanged(object sender, EventArgs e)
		{
			AdjustLayout(new SizeF(1f, 1f));
		}

		#endregion Layout


		#region auto-generated

		protected TextBox textBox;
		protected Button valueRefButton;
		private ToolTip buttonToolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			try
			{
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		private IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.resources = new global::System.ComponentModel.ComponentResourceManager(typeof(TextBoxWithValueRef));
			this.textBox = new System.Windows.Forms.TextBox();
			this.valueRefButton = new System.Windows.Forms.Button();
			this.buttonToolTip = new System.Windows.Forms.ToolTip();
			this.components = new global::System.ComponentModel.Container();
			this.SuspendLayout();
			//
			// textBox
			//
			this.textBox.AcceptsReturn = true;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(0, 0);
			this.textBox.TabIndex = 1;
			//
			// valueRefButton
			//
			this.valueRefButton.Image = ResourceRetriever.GetImageResource("InsertPropRefButton.ico");
			this.valueRefButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.valueRefButton.Name = "okButton";
			this.valueRefButton.Location = new System.Drawing.Point(-1, 0);
			this.valueRefButton.Size = new System.Drawing.Size(buttonWidth, 26);
			this.valueRefButton.TabIndex = 2;
			this.valueRefButton.UseVisualStyleBackColor = true;
			this.valueRefButton.Click += new System.EventHandler(this.valueRefButton_Click);
			this.buttonToolTip.SetToolTip(this.valueRefButton, this.resources.GetString("insertValueReferenceToolTip.Text"));
			// 
			// TextBoxWithValueRef
			//
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.valueRefButton);
			this.Name = "TextBoxWithValueRef";
			this.Controls.SetChildIndex(textBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
			this.SizeChanged += new System.EventHandler(this.textBoxWithValueRef_SizeChanged);
		}

		#endregion auto-generated
	}
}

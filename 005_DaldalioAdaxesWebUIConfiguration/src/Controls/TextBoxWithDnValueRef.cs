/*
 * Wraps a single-line text box and the inherited value-reference button, adding a second button
 * that opens a distinguished-name search dialog and writes the chosen value into the text box.
 * Configure must run first: it stores a private copy of the dialog data, records an optional
 * examples link, sets up the base control and lays out both buttons. AdjustLayout then divides the
 * panel width between the text box and the two buttons. When the text box's vertical middle is
 * above the link's top on the form, it also moves the link so its right edge lines up with the
 * text box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Interop.Adsi.Schema;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	internal class TextBoxWithDnValueRef : TextBoxWithValueRef
	{
		/// <summary>
		/// Private copy made in Configure; it is null until then, and the search dialog gets a
		/// further copy each time.
		/// </summary>
		private DialogData dialogData;
		/// <summary>
		/// Set only by Configure; it doubles the button space in AdjustLayout and lets the search
		/// button act.
		/// </summary>
		private bool selectDnVisible;
		/// <summary>
		/// Optional link that AdjustLayout may realign; a null link skips the alignment.
		/// </summary>
		private ViewExamplesLinkButton linkControl;

		public TextBoxWithDnValueRef()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Adding the control to the container lets it be disposed along with the container.
		/// </summary>
		public TextBoxWithDnValueRef(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Reserves room for two buttons when the search button is active. Example at factor 1 and
		/// width 200: 24 + 3 = 27, doubled to 54, so the text box is 146 wide, the value-reference
		/// button runs from 149 to 173, and the search button from 176 to 200.
		/// </summary>
		protected override void AdjustLayout(SizeF factor)
		{
			float buttonWidth = TextBoxWithValueRef.buttonWidth * factor.Width;
			float buttonIndent = TextBoxWithValueRef.buttonIndent * factor.Width;
			float totalIndent = buttonWidth + buttonIndent;
			if (selectDnVisible)
			{
				totalIndent *= 2;
			}
			textBox.Size = new Size(
				(int)(this.Size.Width - totalIndent),
				this.Size.Height);

			valueRefButton.Location = new Point((int)
				(textBox.Right + buttonIndent), textBox.Top);


			valueRefButton.Size = new Size((int)buttonWidth, textBox.Size.Height);
			valueRefButton.Height = textBox.Height;

			if (selectDnVisible)
			{
				dnSelectButton.Size = new Size((int)buttonWidth, textBox.Size.Height);
				dnSelectButton.Location = new Point((int)
					(valueRefButton.Right + buttonIndent), valueRefButton.Top);
				dnSelectButton.Height = textBox.Height;
				dnSelectButton.Visible = true;
			}

			if ((linkControl != null) && NeedsToBottomRight())
			{
				AlignLabelToBottomRight(factor);
			}
		}

		/// <summary>
		/// Converts the link's top and the text box's vertical middle into the form's client
		/// coordinates, so the two compare correctly even when they sit in different parent
		/// containers.
		/// </summary>
		private bool NeedsToBottomRight()
		{
			if (linkControl == null)
			{
				return false;
			}

			Form form = linkControl.FindForm();
			if (form == null)
			{
				return false;
			}

			Point labelScreenLoc = linkControl.Parent.PointToScreen(new Point(0, linkControl.Top));
			Point textBoxScreenLoc = textBox.Parent.PointToScreen(new Point(0, textBox.Top + textBox.Height / 2));

			Point labelFormLoc = form.PointToClient(labelScreenLoc);
			Point textBoxFormLoc = form.PointToClient(textBoxScreenLoc);

			if (textBoxFormLoc.Y < labelFormLoc.Y)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// AutoSize is set before Right is read, so the measured right edge fits the text. Shifting
		/// by delta minus the indent leaves the link's right edge one indent past the text box's
		/// right edge, in form coordinates.
		/// </summary>
		private void AlignLabelToBottomRight(SizeF factor)
		{
			if (linkControl == null)
			{
				return;
			}

			Form form = linkControl.FindForm();
			if (form == null)
			{
				return;
			}

			linkControl.AutoSize = true;
			linkControl.TextAlign = ContentAlignment.TopRight;

			Point labelScreenLoc = linkControl.Parent.PointToScreen(new Point(linkControl.Right, 0));
			Point textBoxScreenLoc = textBox.Parent.PointToScreen(new Point(textBox.Right, 0));

			Point labelFormLoc = form.PointToClient(labelScreenLoc);
			Point textBoxFormLoc = form.PointToClient(textBoxScreenLoc);

			int delta = labelFormLoc.X - textBoxFormLoc.X;
			linkControl.Left -= (int)(delta - buttonIndent * factor.Width);
			linkControl.Margin = new Padding(0);
			linkControl.Padding = new Padding(0);
		}

		private void dnSelectButton_Click(object sender, EventArgs e)
		{
			if (!selectDnVisible)
			{
				return;
			}

			// Without a connected service there is nothing to search, so only a warning appears,
			// titled with the owning form's caption if there is one.
			if (dialogData.AdmService == null)
			{
				string text = string.Empty;
				Form parentForm = this.FindForm();
				if (parentForm != null)
				{
					text = parentForm.Text;
				}
				MessageBox.Show(Strings.SelectDnUnavailableText, 
					text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 
					MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
				return;
			}

			using (SearchDnForm searchForm = new SearchDnForm())
			{
				// Stays Cancel if SetData or ShowDialog throws, so a failed search never changes
				// the text.
				DialogResult result = DialogResult.Cancel;
				try
				{
					searchForm.SetData(dialogData.GetCopy());
					result = searchForm.ShowDialog(this);
				}
				catch (Exception ex)
				{
					string text = string.Empty;
					Form parentForm = this.FindForm();
					if (parentForm != null)
					{
						text = parentForm.Text;
					}
					var innermassage = Environment.NewLine + ex.Message;
					if (ex.InnerException != null)
						innermassage += Environment.NewLine + ex.InnerException.Message;
                    MessageBox.Show(Strings.SelectDnUnavailableText + innermassage, 
						text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 
						MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
				}

				if (DialogResult.OK == result)
				{
					// The result is escaped before it is inserted, so it is not read as a value
					// reference. An empty result leaves the text as it was.
					string data = Helper.EscapeValRef(searchForm.GetData());
					if (string.IsNullOrEmpty(data))
					{
						return;
					}

					// Selecting all before pasting replaces the whole content instead of inserting
					// at the caret. Select(0, 0) then clears the selection and puts the caret at
					// the start.
					textBox.Focus();
					textBox.SelectAll();
					textBox.Paste(data);
					textBox.Select(0, 0);
				}
			}
		}

		public void Configure(DialogData data, string[] valRefObjectTypes, ViewExamplesLinkButton exampleLink)
		{
			// Throws only for null data; a null AdmService is allowed and leaves the schema null.
			if (data == null)
				throw new ArgumentNullException("data");

			dialogData = data.GetCopy();
			linkControl = exampleLink;
			IAdmServiceSchema serviceSchema = null;
			if (dialogData.AdmService != null)
			{
				serviceSchema = dialogData.AdmService.Schema;
			}
			base.ConfigureAsSingleLine(serviceSchema, valRefObjectTypes);
			selectDnVisible = true;
			// Factor 1 places the newly enabled second button at the control's current size.
			AdjustLayout(new SizeF(1f, 1f));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dnSelectButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// dnSelectButton
			//
			this.dnSelectButton.Name = "dnSelectButton";
			this.dnSelectButton.Text = "...";
			this.dnSelectButton.Location = new System.Drawing.Point(-1, 0);
			this.dnSelectButton.Size = new System.Drawing.Size(buttonWidth, 26);
			this.dnSelectButton.TabIndex = 3;
			this.dnSelectButton.UseVisualStyleBackColor = true;
			this.dnSelectButton.Click += new System.EventHandler(this.dnSelectButton_Click);
			// 
			// TextBoxWithDnValueRef
			//
			this.Controls.Add(this.dnSelectButton);
			this.Name = "TextBoxWithDnValueRef";
			this.Controls.SetChildIndex(textBox, 0);

			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		protected System.Windows.Forms.Button dnSelectButton;
	}
}

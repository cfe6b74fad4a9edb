/*
 * Renders a rollup button whose caption shows an 18-pixel loading image beside a status label, and
 * whose expanding content shows an elapsed-time paragraph and a cancel link. Its client behaviour
 * comes from the referenced script component. The two Populate overrides fill the caption and
 * content panels inherited from RollupButton. StatusText reads and writes the label created in the
 * caption.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/CancelRollupButton.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.CancelRollupButton")]
	public class CancelRollupButton : RollupButton
	{
		#region Constants

		private const string cssClass = "cancelRpBtn";
		private const string iconCellCssClass = "cancelRpBtn-icon";
		private const string pendingMessageCellCssClass = "cancelRpBtn-message";

		#endregion Constants



		#region Attributes

		private Image pendingImage;
		private Label statusLabel;

		#endregion Attributes


		#region Overriden protected properties

		/// <summary>
		/// Keeps the classes the base builds and appends cancelRpBtn, so the general rollup button
		/// styling still applies under the extra class.
		/// </summary>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		#endregion Overriden protected properties


		#region Overriden protected methods

		/// <summary>
		/// Lays out a one-row centred table: the first cell holds the pending image and the second
		/// holds the status label, which is kept in statusLabel for StatusText.
		/// </summary>
		protected override void PopulateCaptionPanel()
		{
			Table mainTable = new Table();
			this.CaptionPanel.Controls.Add(mainTable);
			mainTable.HorizontalAlign = HorizontalAlign.Center;

			TableRow row = new TableRow();
			mainTable.Rows.Add(row);
			TableCell cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = iconCellCssClass;
			this.pendingImage = new Image();
			this.pendingImage.ImageUrl = "~/Images/loading.gif";
			this.pendingImage.Width = new Unit(18, UnitType.Pixel);
			this.pendingImage.Height = new Unit(18, UnitType.Pixel);
			cell.Controls.Add(this.pendingImage);

			cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = pendingMessageCellCssClass;
			this.statusLabel = new Label();
			cell.Controls.Add(this.statusLabel);
		}

		protected override void PopulateContentPanel()
		{
			Panel mainPanel = new Panel();
			this.ContentPanel.Controls.Add(mainPanel);
			mainPanel.CssClass = ContentPanelContentCssClass;

			// The doubled braces in the format string emit a literal {}, so the href becomes
			// javascript:{}, an empty script block; following the link does not navigate anywhere.
			mainPanel.Controls.Add(new LiteralControl(String.Format(CultureInfo.CurrentCulture, "<p>{0}</p>", global::Resources.CommonStrings.ElapsedTime)));
			mainPanel.Controls.Add(new LiteralControl(
				String.Format(CultureInfo.CurrentCulture, "<p><a href=\"javascript:{{}}\" class=\"link\">{0}</a></p>", global::Resources.Strings.Cancel)));
		}

		#endregion Overriden protected methods



		#region Public properties

		public string StatusText
		{
			get
			{
				// statusLabel is assigned only in PopulateCaptionPanel, so child controls are
				// ensured before the label is touched; the setter does the same.
				EnsureChildControls();

				return this.statusLabel.Text;
			}
			set
			{
				EnsureChildControls();

				this.statusLabel.Text = value;
			}
		}

		#endregion Public properties
	}
}

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Represents a report that can be either enabled or disabled
	/// </summary>
	public abstract class StatusReport : Report
	{
		/// <summary>
		/// Allows to identify wheather the status is Enabled or Disabled
		/// TRUE - Enabled
		/// FALSE - Disabled
		/// </summary>
		protected bool Enabled
		{
			get
			{
				// Builds the options control on first use, so the radio list exists before it is
				// read.
				EnsureOptionsControlCreated();

				// The selected value is compared with the localized "Enabled" text, ignoring case;
				// any other value counts as disabled.
				return StringComparer.OrdinalIgnoreCase.Equals(statusRadioButtonList.SelectedValue, ReportsEmbeddedStrings.Enabled);
			}
		}

		/// <summary>
		/// Represents the caption label
		/// </summary>
		protected Label CaptionLabel
		{
			get
			{
				EnsureOptionsControlCreated();

				return captionLabel;
			}
		}

		/// <summary>
		/// <see cref="Report.CreateOptionsControl"/>
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			Panel containter = new Panel();
			containter.HorizontalAlign = HorizontalAlign.Center;

			containter.Controls.Add(new LiteralControl("<center>"));

			Table table = new Table();

			containter.Controls.Add(table);

			containter.Controls.Add(new LiteralControl("</center>"));

			TableRow row = new TableRow();

			table.Rows.Add(row);

			row.VerticalAlign = VerticalAlign.Top;

			TableCell cell = new TableCell();
			row.Cells.Add(cell);
			cell.VerticalAlign = VerticalAlign.Middle;

			captionLabel = new Label();
			cell.Controls.Add(captionLabel);

			// The default caption; subclasses can replace it after calling this method.
			captionLabel.Text = ReportsEmbeddedStrings.SelectAccountStatus + "&nbsp;";

			cell = new TableCell();
			row.Cells.Add(cell);

			statusRadioButtonList = new RadioButtonList();
			statusRadioButtonList.ID = "SList";
			cell.Controls.Add(statusRadioButtonList);

			ListItem listItem = new ListItem(ReportsEmbeddedStrings.Enabled);
			// Enabled is selected by default, so a fresh report lists enabled objects.
			listItem.Selected = true;
			statusRadioButtonList.Items.Add(listItem);
			listItem = new ListItem(ReportsEmbeddedStrings.Disabled);
			statusRadioButtonList.Items.Add(listItem);

			return containter;
		}

		/// <summary>
		/// <see cref="Report.Dispose(bool)"/>
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if ( !Disposed )
				{
					if ( disposing && captionLabel != null )
					{
						// Child controls are released only on an explicit dispose and only once;
						// the base dispose runs in finally even if this part throws.
						captionLabel.Dispose();
						captionLabel = null;

						statusRadioButtonList.Dispose();
						statusRadioButtonList = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// <see cref="Report.LoadState"/>
		/// </summary>
		protected override void LoadState(string state)
		{
			// This needs the options control to exist already, and ASP.NET throws if the saved
			// value is not one of the list items.
			statusRadioButtonList.SelectedValue = state;
		}

		/// <summary>
		/// <see cref="Report.SaveState"/>
		/// </summary>
		protected override string SaveState()
		{
			return statusRadioButtonList.SelectedValue;
		}

		/// <summary>
		/// Represents a caption label, which describes the radio button list options
		/// </summary>
		private Label captionLabel;

		/// <summary>
		/// Represents a radio button list where you can select the required option
		/// </summary>
		private RadioButtonList statusRadioButtonList;
	}
}

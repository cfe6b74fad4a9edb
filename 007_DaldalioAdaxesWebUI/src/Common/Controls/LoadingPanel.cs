/*
 * Panel that shows a spinner image next to a text label inside a small table. Both the label text
 * and the image's alternate text default to the localized loading string, and Text replaces only
 * the label text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class LoadingPanel : Panel
	{
		#region Overriden methods

		protected override void CreateChildControls()
		{
			// The table is written as literal markup around the two controls, so the image and
			// label end up in separate cells.
			this.Controls.Add(new LiteralControl("<table class=\"loadingPnl-tbl\"><tr><td>"));

			Image img = new Image();
			img.Width = new Unit(18, UnitType.Pixel);
			img.Height = new Unit(18, UnitType.Pixel);
			img.ImageUrl = CommonImages.BuildImageUrl("loading.gif");
			img.AlternateText = global::Resources.Strings.Loading;
			this.Controls.Add(img);

			this.Controls.Add(new LiteralControl("</td><td>"));

			this.textLabel = new Label();
			this.textLabel.Text = global::Resources.Strings.Loading;
			this.Controls.Add(this.textLabel);

			this.Controls.Add(new LiteralControl("</td></tr></table>"));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Runs at pre-render and adds loading and loadingPnl to whatever class is already set,
			// so a class assigned by the page is kept alongside them.
			this.CssClass = HtmlUtils.AddCssClass(this.CssClass, "loading loadingPnl");
		}

		#endregion Overriden methods



		#region Public properties

		[System.ComponentModel.Localizable(true)]
		public string Text
		{
			get
			{
				EnsureChildControls();

				return textLabel.Text;
			}
			set
			{
				EnsureChildControls();

				textLabel.Text = value;
			}
		}

		#endregion Public properties



		#region Attributes

		private Label textLabel;

		#endregion Attributes
	}
}

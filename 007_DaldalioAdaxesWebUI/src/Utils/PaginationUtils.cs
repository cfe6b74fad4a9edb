/*
 * Fills a panel with one child panel per page button for a GridView pager, each holding a "Page"
 * command link or, for the current page, a plain label. Pages are shown up to the end of the
 * current block of PageButtonCount pages, a long middle run collapses into "...", and a next link
 * is added when more pages remain.
 */
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Utils
{
	/// <summary>
	/// Helper methods for GridView paging.
	/// </summary>
	internal static class PaginationUtils
	{
		public static void InitPages(
            GridView grid,
			Panel containerPanel)
		{
			// For example, PageIndex 47 and PageButtonCount 10 give 47 - 7 + 10 = 50, so pages 1
			// to 50 are shown, capped at PageCount.
			int pageButtonCount = grid.PageIndex - (grid.PageIndex % grid.PagerSettings.PageButtonCount) + grid.PagerSettings.PageButtonCount;

			if (pageButtonCount > grid.PageCount)
			{
				pageButtonCount = grid.PageCount;
			}

			for (int i = 0; i < pageButtonCount; ++i)
			{
				Panel pageControl = new Panel();

				containerPanel.Controls.Add(pageControl);
				// Labels 1 to 9 get "thin" and longer numbers get "thick".
				if (i < 9)
				{
					pageControl.CssClass = "thin";
				}
				else
				{
					pageControl.CssClass = "thick";
				}

				// add page selector or display controls
				if (i == grid.PageIndex)
				{
					pageControl.CssClass += " current";

					Label label = new Label();
					label.Text = (i + 1).ToString(CultureInfo.InvariantCulture);

					pageControl.Controls.Add(label);
				}
				else
				{
					// With the numbers above, i = 20 shows "..." and jumps i to 29, so the loop
					// resumes at 30 and pages 21 to 30 are hidden.
					if (i >= grid.PagerSettings.PageButtonCount*2 && i + 2*grid.PagerSettings.PageButtonCount < pageButtonCount)
					{
						pageControl.Controls.Add(new LiteralControl("..."));
						i = pageButtonCount - 2*grid.PagerSettings.PageButtonCount - 1;
					}
					else
					{
						LinkButton lb = new LinkButton();
						lb.Text = (i + 1).ToString(CultureInfo.InvariantCulture);
						lb.CommandName = "Page";
						// The argument is one-based and matches the displayed number.
						lb.CommandArgument = (i + 1).ToString(CultureInfo.InvariantCulture);
						pageControl.CssClass += " item";
						pageControl.Controls.Add(lb);
					}
				}
			}// for loop end

			// add next page button panel
			if (grid.PageCount > pageButtonCount)
			{
				Panel nextPageRow = new Panel();
				containerPanel.Controls.Add(nextPageRow);
				nextPageRow.CssClass = "thin item";

				// add linkbutton to panel pageRow
				LinkButton lb = new LinkButton();
				nextPageRow.Controls.Add(lb);

				lb.CommandName = "Page";
				// Points to the first page after the shown range, for example 51 when 50 pages are
				// shown.
				lb.CommandArgument = (pageButtonCount + 1).ToString(CultureInfo.InvariantCulture);
				lb.Controls.Add(new LiteralControl(global::Resources.Strings.NextItems));
				    
				Image imgLink = new Image();
				imgLink.SkinID = "Grid.NextArrows";
				imgLink.BorderWidth = new Unit(0.0, UnitType.Pixel);
				imgLink.ImageAlign = ImageAlign.Middle;

				lb.Controls.Add(imgLink);
			}
		}
	}
}

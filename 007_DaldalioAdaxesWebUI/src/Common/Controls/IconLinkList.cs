/*
 * Collects IconLink items through the AddIconLink and AddIconLabel overloads and renders them as a
 * two-column table. With no items it renders a single label showing EmptyMessage, or a localized
 * fallback when that is empty. Link variants pass a URL and label variants leave it empty; each
 * call sets the tooltip after construction. Items are kept only in a field list, not in view
 * state, so they must be added again on every request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Res = Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class IconLinkList : Panel, IIconLinkList
	{
		private const string defaultCssClass = "iconLinkList";
		private const string itemListTableCssClass = "iconLinkList-itemsTable";
		private const string emptyLabelCssClass = "iconLinkList-emptyLabel";

		private List<IconLink> items = new List<IconLink>();
		private string emptyMessage;

        public void AddIconLink(string text, string linkToolTip, string linkUrl, string iconUrl)
        {
			IconLink item = new IconLink(text, linkUrl, iconUrl);
            item.LinkToolTip = linkToolTip;

			AddIconItemToList(item);
		}

		public void AddIconLink(string text, string linkToolTip, string linkUrl, int iconIndex, int iconWidth, string iconCssClass)
		{
			IconLink item = new IconLink(text, linkUrl, iconIndex, iconWidth, iconCssClass);
            item.LinkToolTip = linkToolTip;
            
			AddIconItemToList(item);
		}

        public void AddIconLabel(string text, string linkToolTip, string iconUrl)
        {
			IconLink item = new IconLink(text, iconUrl);
            item.LinkToolTip = linkToolTip;

			AddIconItemToList(item);
		}

        public void AddIconLabel(string text, string linkToolTip, int iconIndex, int iconWidth, string iconCssClass)
        {
			IconLink item = new IconLink(text, iconIndex, iconWidth, iconCssClass);
            item.LinkToolTip = linkToolTip;

			AddIconItemToList(item);
		}

		/// <summary>
		/// The value is a plain field, not view state, so it does not survive a postback even
		/// though both accessors call EnsureChildControls.
		/// </summary>
		public string EmptyMessage
		{
			get
			{
				EnsureChildControls();
				return emptyMessage;
			}
			set
			{
				EnsureChildControls();
				emptyMessage = value;
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			if (items.Count == 0)
			{
				var label = new Label();
				Controls.Add(label);
				label.CssClass = emptyLabelCssClass;
				if (!string.IsNullOrEmpty(emptyMessage))
				{
					label.Text = emptyMessage;
				}
				else
				{
					label.Text = Res.Strings.NA;
				}
				label.Style.Add(HtmlTextWriterStyle.FontWeight, "normal");

			}
			else
			{
				var table = new Table();
				Controls.Add(table);
				table.CssClass = itemListTableCssClass;
				int itemsCount = items.Count;
				// addNew flips with each item, so a new row opens at items 0, 2, 4 and so on,
				// giving two cells per row. Example: five items give rows of 2, 2 and 1 cells.
				bool addNew = true;
				// This placeholder row is never added to the table; the first item always replaces
				// it.
				TableRow currentRow = new TableRow();
				for (int i = 0; i < itemsCount; i++)
				{
					if (addNew)
					{
						currentRow = new TableRow();
						table.Rows.Add(currentRow);
						addNew = false;
					}
					else
					{
						addNew = true;
					}
					TableCell itemCell = new TableCell();
					currentRow.Cells.Add(itemCell);
					itemCell.Controls.Add(items[i]);
				}
			}

			// The label or table added above is written by the base call.
			base.RenderContents(writer);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);

			base.BuildCssClass(cssClassBuilder);
		}

		private void AddIconItemToList(IconLink iconItem)
		{
			items.Add(iconItem);
		}
	}
}

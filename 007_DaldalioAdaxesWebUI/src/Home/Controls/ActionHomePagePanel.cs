/*
 * Shows each home-page action as an icon-and-link operation panel inside the grouped layout that
 * HomePagePanel builds. HomePagePanel calls CreateHomePageDataItemRepeaterItem once for each item
 * its inner repeater creates. The returned item builds its operation panel on demand. On data
 * binding it copies the fields of a HomePageActionDataItem onto that panel.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.UI.Home.Controls
{
    public class ActionHomePagePanel : HomePagePanel
    {
        /// <summary>
        /// DataItem must be a HomePageActionDataItem; any other type makes the cast in DataBind
        /// throw InvalidCastException.
        /// </summary>
        private class ActionDataItemRepeaterItem : RepeaterItem
        {
            private HomePageOperationPanel operationPanel;

            public ActionDataItemRepeaterItem(int itemIndex, ListItemType itemType) : base(itemIndex, itemType)
            {
            }

            protected override void CreateChildControls()
            {
                Panel itemPanel = new Panel();
                this.Controls.Add(itemPanel);
                itemPanel.CssClass = ItemPanelCssClass;

                operationPanel = new HomePageOperationPanel();
                itemPanel.Controls.Add(operationPanel);
                operationPanel.IsIconVisible = true;
            }

            public override void DataBind()
            {
                base.DataBind();

                // Makes sure CreateChildControls has run, so operationPanel is not null when it is
                // filled below.
                EnsureChildControls();

                HomePageActionDataItem dataItem = (HomePageActionDataItem)DataItem;

                operationPanel.IconInfo = dataItem.IconInfo;
                operationPanel.OperationName = dataItem.Title;
                operationPanel.NavigateUrl = dataItem.NavigationUrl;
                operationPanel.LinkTarget = dataItem.LinkTarget;
                operationPanel.LinkToolTip = dataItem.ToolTip;
                // ConfirmationText is set only when the item has confirmation text, so a null or
                // empty value leaves the panel's own value unchanged.
                if (
                    !string.IsNullOrEmpty(dataItem.Confirmation)
                )
                    operationPanel.ConfirmationText = dataItem.Confirmation;
            }
        }

        protected override RepeaterItem CreateHomePageDataItemRepeaterItem(int itemIndex, ListItemType itemType)
        {
            return new ActionDataItemRepeaterItem(itemIndex, itemType);
        }
    }
}

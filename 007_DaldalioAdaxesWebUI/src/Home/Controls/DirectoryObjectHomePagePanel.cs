/*
 * Shows each home-page entry for a directory object as a link that wraps a 32 by 32 pixel type
 * icon and the object's title. HomePagePanel asks CreateHomePageDataItemRepeaterItem for one
 * repeater item per entry. That item builds the link, image and label the first time they are
 * needed. It fills them from a HomePageDirectoryObjectDataItem during data binding.
 */
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Home.Controls
{
    public class DirectoryObjectHomePagePanel : HomePagePanel
    {
        private class DirectoryObjectDataItemRepeaterItem : RepeaterItem
        {
            private Image objectTypeImage;
            private Label objectNameLabel;
            private HyperLink itemLink = new HyperLink();

            public DirectoryObjectDataItemRepeaterItem(int itemIndex, ListItemType itemType)
                : base(itemIndex, itemType)
            {
            }

            protected override void CreateChildControls()
            {
                Panel itemPanel = new Panel();
                this.Controls.Add(itemPanel);
                itemPanel.CssClass = ItemPanelCssClass;

                itemLink = new HyperLink();
                itemPanel.Controls.Add(itemLink);

                objectTypeImage = new Image();
                // The image and the label are children of the link, so the icon and the name form
                // one clickable area with one tooltip.
                itemLink.Controls.Add(objectTypeImage);
                objectTypeImage.Height = new Unit(32d, UnitType.Pixel);
                objectTypeImage.Width = new Unit(32d, UnitType.Pixel);

                objectNameLabel = new Label();
                itemLink.Controls.Add(objectNameLabel);
            }

            public override void DataBind()
            {
                base.DataBind();

                // Makes sure the link, image and label exist before DataBind writes to them.
                EnsureChildControls();

                // DataItem must be a HomePageDirectoryObjectDataItem; any other type makes this
                // cast throw InvalidCastException.
                HomePageDirectoryObjectDataItem dataItem = (HomePageDirectoryObjectDataItem)DataItem;

                objectNameLabel.Text = dataItem.Title;

                // The item holds only an icon file name, and CommonImages turns it into the URL
                // the image uses.
                objectTypeImage.ImageUrl = CommonImages.BuildObjectTypeIconUrl(dataItem.ObjectTypeIconFileName);

                itemLink.NavigateUrl = dataItem.NavigationUrl;
                itemLink.ToolTip = dataItem.ToolTip;
            }
        }

        protected override RepeaterItem CreateHomePageDataItemRepeaterItem(int itemIndex,
            System.Web.UI.WebControls.ListItemType itemType)
        {
            return new DirectoryObjectDataItemRepeaterItem(itemIndex, itemType);
        }
    }
}

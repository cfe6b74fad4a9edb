/*
 * Abstract base for a home-page pane: a header title, a list of titled item groups and an
 * empty-state panel with an image and a label. CreateChildControls builds the header and content
 * areas and then calls PopulateContentPanel, which adds the group repeater and the empty-state
 * controls. Each data item bound to the group repeater must be a HomePageDataItemGroup. Each group
 * item binds a nested repeater to that group's Items. The nested repeater asks the nearest
 * enclosing HomePagePanel to create its items, which lets ActionHomePagePanel and
 * DirectoryObjectHomePagePanel supply their own entry controls. The protected accessors call
 * EnsureChildControls, so callers can reach the controls before the normal creation phase.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common.Controls;

using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Repeater = Daldalio.Adaxes.Web.UI.Common.Controls.Repeater;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.Home.Controls
{
    public abstract class HomePagePanel : Panel, IHomePagePanel, INamingContainer
    {
        /// <summary>
        /// Outer repeater: only data rows (Item and AlternatingItem) become group items, and
        /// header, footer and separator rows keep the base behavior.
        /// </summary>
        private class HomePageDataItemGroupRepeater : Repeater
        {
            protected override RepeaterItem CreateItem(int itemIndex, System.Web.UI.WebControls.ListItemType itemType)
            {
                if (itemType != ListItemType.Item && itemType != ListItemType.AlternatingItem)
                {
                    return base.CreateItem(itemIndex, itemType);
                }

                return new HomePageDataItemGroupRepeaterItem(itemIndex, itemType);
            }
        }

        /// <summary>
        /// One group, made of a title panel followed by a nested repeater of the group's entries.
        /// </summary>
        private class HomePageDataItemGroupRepeaterItem : RepeaterItem
        {
            private Panel titlePanel;
            private Label titleLabel;
            private HomePageDataItemRepeater itemRepeater;

            public HomePageDataItemGroupRepeaterItem(int itemIndex, ListItemType itemType) :
                base(itemIndex, itemType)
            {
            }

            protected override void CreateChildControls()
            {
                Panel itemPanel = new Panel();
                this.Controls.Add(itemPanel);
                itemPanel.CssClass = itemGroupPanelCssClass + " clear";

                titlePanel = new Panel();
                itemPanel.Controls.Add(titlePanel);
                titlePanel.CssClass = itemGroupTitlePanelCssClass;

                titleLabel = new Label();
                titlePanel.Controls.Add(titleLabel);

                itemRepeater = new HomePageDataItemRepeater();
                itemPanel.Controls.Add(itemRepeater);
            }

            public override void DataBind()
            {
                base.DataBind();

                EnsureChildControls();

                // DataItem must be a HomePageDataItemGroup; any other type makes this cast throw
                // InvalidCastException.
                HomePageDataItemGroup dataItemGroup = (HomePageDataItemGroup)DataItem;

                // A group with a null or empty title hides the whole title panel, so no empty
                // header is rendered.
                if (String.IsNullOrEmpty(dataItemGroup.Title))
                {
                    titlePanel.Visible = false;
                }
                else
                {
                    titleLabel.Text = dataItemGroup.Title;
                }

                // Binding the nested repeater inside the outer DataBind creates one entry control
                // for each item of this group.
                itemRepeater.DataSource = dataItemGroup.Items;
                itemRepeater.DataBind();
            }
        }

        /// <summary>
        /// Inner repeater that hands every call to CreateItem, whatever the item type, to the
        /// owning panel's abstract factory.
        /// </summary>
        private class HomePageDataItemRepeater : Repeater
        {
            /// <summary>
            /// Holds the enclosing panel once the first item creation has found it.
            /// </summary>
            private HomePagePanel parentHomePagePanel;

            protected override RepeaterItem CreateItem(int itemIndex, System.Web.UI.WebControls.ListItemType itemType)
            {
                return ParentHomePagePanel.CreateHomePageDataItemRepeaterItem(itemIndex, itemType);
            }

            /// <summary>
            /// Looked up lazily because Parent is null until the repeater is added to the control
            /// tree.
            /// </summary>
            private HomePagePanel ParentHomePagePanel
            {
                get
                {
                    if (parentHomePagePanel == null)
                    {
                        parentHomePagePanel = FindParentHomePagePanel(this.Parent);
                    }

                    return parentHomePagePanel;
                }
            }

            /// <summary>
            /// Walks up the Parent links recursively. Reaching null or a Page without finding a
            /// HomePagePanel throws InvalidOperationException. In the tree built here, the walk
            /// passes the group's item panel, the group item, the group repeater, the content panel
            /// and the main panel before it reaches the panel.
            /// </summary>
            private static HomePagePanel FindParentHomePagePanel(Control parent)
            {
                if ((parent == null) || (parent is System.Web.UI.Page))
                {
                    throw new InvalidOperationException();
                }

                HomePagePanel controlAsHomePagePanel = parent as HomePagePanel;
                if (controlAsHomePagePanel != null)
                {
                    return controlAsHomePagePanel;
                }

                return FindParentHomePagePanel(parent.Parent);
            }
        }


        /// <summary>
        /// Protected, so derived item controls give every entry panel the same class.
        /// </summary>
        protected const string ItemPanelCssClass = "homePagePnl-itemPnl";

        private const string defaultCssClass = "homePagePnl";
        private const string contentPanelCssClass = "homePagePnl-cPnl";
        private const string emptyContentPanelCssClass = "homePagePnl-cPnl-emptyPnl";
        private const string itemGroupPanelCssClass = "homePagePnl-itemGroupPnl";
        private const string itemGroupTitlePanelCssClass = "homePagePnl-itemGroupTitlePnl";

        /// <summary>
        /// These fields are set only in CreateChildControls and PopulateContentPanel, so they are
        /// null until EnsureChildControls has run.
        /// </summary>
        private HtmlGenericControl titleControl;
        private Panel contentPanel;
        private Repeater groupItemRepeater;
        private Panel emptyContentPanel;
        private Image emptyContentImage;
        private Label emptyContentLabel;


        /// <summary>
        /// The explicit interface members go through the protected properties, so they also force
        /// the child controls to be created.
        /// </summary>
        IRepeater IHomePagePanel.GroupItemRepeater
        {
            get
            {
                return GroupItemRepeater;
            }
        }

        IPanel IHomePagePanel.EmptyContentPanel
        {
            get
            {
                return EmptyContentPanel;
            }
        }

        IImage IHomePagePanel.EmptyContentImage
        {
            get
            {
                return EmptyContentImage;
            }
        }

        ILabel IHomePagePanel.EmptyContentLabel
        {
            get
            {
                return EmptyContentLabel;
            }
        }

        protected override void CreateChildControls()
        {
            Panel titlePanel = new Panel();
            this.Controls.Add(titlePanel);
            titlePanel.CssClass = "pane-header";

            titleControl = new HtmlGenericControl("h2");
            titleControl.Attributes.Add("class", "pane-title");
            titlePanel.Controls.Add(titleControl);

            Panel mainPanel = new Panel();
            this.Controls.Add(mainPanel);
            mainPanel.CssClass = "pane-content";

            contentPanel = new Panel();
            mainPanel.Controls.Add(contentPanel);
            contentPanel.CssClass = contentPanelCssClass;

            // Runs after contentPanel exists, so overrides can use it. An override that skips the
            // base call leaves the group repeater and the empty-state fields null.
            PopulateContentPanel();
        }

        /// <summary>
        /// Each derived panel implements this. It receives every item type the inner repeater asks
        /// for, including header, footer and separator, not only data rows.
        /// </summary>
        protected abstract RepeaterItem CreateHomePageDataItemRepeaterItem(int itemIndex, ListItemType itemType);

        /// <summary>
        /// A null builder throws ArgumentNullException before the base is called. The panel's own
        /// class and the pane classes are added after the base classes.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
            HtmlUtils.AddCssClass(cssClassBuilder, "pane");
            HtmlUtils.AddCssClass(cssClassBuilder, "defaultPane");
        }

        /// <summary>
        /// The title is stored as the h2's InnerText, so it is HTML-encoded on output.
        /// </summary>
        [System.ComponentModel.Localizable(true)]
        public string Title
        {
            get
            {
                EnsureChildControls();

                return titleControl.InnerText;
            }
            set
            {
                EnsureChildControls();

                titleControl.InnerText = value;
            }
        }

        protected IRepeater GroupItemRepeater
        {
            get
            {
                EnsureChildControls();

                return groupItemRepeater;
            }
        }

        protected IPanel EmptyContentPanel
        {
            get
            {
                EnsureChildControls();

                return emptyContentPanel;
            }
        }

        protected IImage EmptyContentImage
        {
            get
            {
                EnsureChildControls();

                return emptyContentImage;
            }
        }

        protected ILabel EmptyContentLabel
        {
            get
            {
                EnsureChildControls();

                return emptyContentLabel;
            }
        }

        protected Panel ContentPanel
        {
            get
            {
                EnsureChildControls();

                return contentPanel;
            }
        }

        /// <summary>
        /// Virtual, so derived panels can change what the content area holds. The base adds the
        /// group repeater before the empty-state panel, so the groups render above it.
        /// </summary>
        protected virtual void PopulateContentPanel()
        {
            groupItemRepeater = new HomePageDataItemGroupRepeater();
            contentPanel.Controls.Add(groupItemRepeater);

            emptyContentPanel = new Panel();
            contentPanel.Controls.Add(emptyContentPanel);
            emptyContentPanel.CssClass = emptyContentPanelCssClass;

            emptyContentImage = new Image();
            emptyContentPanel.Controls.Add(emptyContentImage);

            // The empty-state image is fixed at 19 by 19 pixels.
            emptyContentImage.Height = new Unit(19d, UnitType.Pixel);
            emptyContentImage.Width = new Unit(19d, UnitType.Pixel);

            emptyContentLabel = new Label();
            emptyContentPanel.Controls.Add(emptyContentLabel);
        }

        /// <summary>
        /// These explicit IControl events attach handlers straight to the ASP.NET lifecycle events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }
    }
}

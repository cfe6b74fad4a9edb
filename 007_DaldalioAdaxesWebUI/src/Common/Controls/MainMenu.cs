/*
 * Renders a div holding one div per menu item, each wrapping a link to the item's URL. Items come
 * from markup as an inner property. An item whose Type equals SelectedType gets the selected
 * class, and the last item gets the last-item class.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [ToolboxData("<{0}:MainMenu runat=\"server\"> </{0}:MainMenu>")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class MainMenu : WebControl
    {
        private const string defaultCssClass = "menu mainMenu";
        private const string itemCssClass = "mainMenu-item";
        private const string selectedItemCssClass = "mainMenu-selectedItem";
        private const string lastItemCssClass = "mainMenu-lastItem";

        /// <summary>
        /// May be null when no items are declared; RenderContents then emits only the base
        /// contents.
        /// </summary>
        private Collection<MainMenuItem> items;
        private MainMenuItemType selectedType;

        public MainMenu()
            : base(HtmlTextWriterTag.Div)
        {
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Collection<MainMenuItem> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;
            }
        }

        public MainMenuItemType SelectedType
        {
            get
            {
                return selectedType;
            }

            set
            {
                selectedType = value;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The default classes are merged into CssClass before the outer div's attributes
            // are written.
            this.CssClass = HtmlUtils.AddCssClass(this.CssClass, defaultCssClass);

            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Any child contents from the base class are written before the menu entries.
            base.RenderContents(writer);

            if (Items == null)
            {
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                MainMenuItem item = Items[i];

                // Every entry starts with the item class; the selected and last-item classes are
                // appended as they apply, so the final entry of a selected type carries all three.
                StringBuilder cssClass = new StringBuilder(itemCssClass);

                // Several items can share a Type, so more than one entry may be marked selected.
                if (item.Type == SelectedType)
                {
                    HtmlUtils.AddCssClass(cssClass, selectedItemCssClass);
                }

                // With three items, only index 2 matches Items.Count - 1 and gets the last-item
                // class.
                if (i == Items.Count - 1)
                {
                    HtmlUtils.AddCssClass(cssClass, lastItemCssClass);
                }

                writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // The URL is resolved against this control, so app-relative "~/" paths work. Text
                // is written without encoding, so markup in it reaches the page as HTML.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, this.ResolveClientUrl(item.Url));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(item.Text);

                // Closes the anchor first, then the item div, matching the order they were opened.
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
    }
}

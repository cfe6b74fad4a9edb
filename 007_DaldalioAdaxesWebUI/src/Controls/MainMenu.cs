namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Security.Permissions;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Main Web UI menu
    /// </summary>
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ToolboxData("<{0}:MainMenu runat=\"server\"> </{0}:MainMenu>")]
    public class MainMenu : WebControl
    {
        /// <summary>
        /// The collection of menu items.
        /// </summary>
        private Collection<MainMenuItem> items;

        /// <summary>
        /// The selected item.
        /// </summary>
        private MainMenuItemType selectedType;

        /// <summary>
        /// The css class of the non selected items.
        /// </summary>
        private string nonSelectedItemCssClass;

        /// <summary>
        /// The css class of the selected item.
        /// </summary>
        private string selectedItemCssClass;

        /// <summary>
        /// The css class of the round corners.
        /// </summary>
        private string roundR1CssClass;
        /// <summary>
        /// CSS class of the second round-corner div; the two round classes are rendered in order R1
        /// then R2.
        /// </summary>
        private string roundR2CssClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainMenu"/> class.
        /// </summary>
        public MainMenu()
            : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>
        /// No collection is created by default; when nothing is set, RenderContents renders
        /// nothing.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the type of the selected item.
        /// </summary>
        /// <value>The type of the selected item.</value>
        public MainMenuItemType SelectedType
        {
            get
            {
                return selectedType;
            }
            // Items are matched to this value with ==, so every item of the same type is
            // highlighted.
            set
            {
                selectedType = value;
            }
        }

        /// <summary>
        /// Gets or sets the CSS class of the non selected item.
        /// </summary>
        /// <value>The CSS class.</value>
        public string NonSelectedItemCssClass
        {
            get
            {
                return nonSelectedItemCssClass;
            }
            set
            {
                nonSelectedItemCssClass = value;
            }
        }

        public string SelectedItemCssClass
        {
            get
            {
                return selectedItemCssClass;
            }
            set
            {
                selectedItemCssClass = value;
            }
        }

        public string RoundR1CssClass
        {
            get
            {
                return roundR1CssClass;
            }
            set
            {
                roundR1CssClass = value;
            }
        }

        public string RoundR2CssClass
        {
            get
            {
                return roundR2CssClass;
            }
            set
            {
                roundR2CssClass = value;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Each item renders as a div holding two empty corner divs and a link; the item's own
            // class comes first and the selected or non-selected class follows.
            base.RenderContents(writer);

            if (Items == null)
            {
                return;
            }

            string itemClass;

            foreach (MainMenuItem item in Items)
            {
                // itemClass is also added to the corner divs so that their styling follows the
                // selection state.
                if (item.Type == SelectedType)
                {
                    itemClass = SelectedItemCssClass;
                }
                else
                {
                    itemClass = NonSelectedItemCssClass;
                }

                if (item.Type == SelectedType)
                {
                    AddCssClassesAttribute(writer, item.CssClass, SelectedItemCssClass);
                }
                else
                {
                    AddCssClassesAttribute(writer, item.CssClass, NonSelectedItemCssClass);
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                WriteRoundDiv(writer, RoundR1CssClass, itemClass);
                WriteRoundDiv(writer, RoundR2CssClass, itemClass);

                writer.AddAttribute(HtmlTextWriterAttribute.Href, this.ResolveClientUrl(item.Url));

                writer.RenderBeginTag(HtmlTextWriterTag.A);

                // Item text is written as raw HTML, without encoding.
                writer.Write(item.Text);

                writer.RenderEndTag();

                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// The tag is written directly rather than through RenderBeginTag, so attributes that are
        /// pending on the writer are not taken up by these divs.
        /// </summary>
        private static void WriteRoundDiv(HtmlTextWriter writer, string mainCssClass, string additionalCssClass)
        {
            writer.WriteBeginTag("div");

            string cssClass = MergeCssClasses(mainCssClass, additionalCssClass);
            if (!string.IsNullOrEmpty(cssClass))
            {
                writer.WriteAttribute("class", cssClass);
            }
            writer.Write('>');
            writer.WriteEndTag("div");
        }

        private static void AddCssClassesAttribute(HtmlTextWriter writer, string mainCssClass, string additionalCssClass)
        {
            string cssClass = MergeCssClasses(mainCssClass, additionalCssClass);
            if (!string.IsNullOrEmpty(cssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
            }
        }

        /// <summary>
        /// Null and empty entries are dropped and the rest are joined with single spaces, for
        /// example ("a", null, "b") gives "a b" and all-empty input gives "".
        /// </summary>
        private static string MergeCssClasses(params string[] classes)
        {
            StringBuilder resultBuilder = new StringBuilder();
            for (int i = 0; i < classes.Length; i++)
            {
                if (!string.IsNullOrEmpty(classes[i]))
                {
                    if (resultBuilder.Length != 0)
                    {
                        resultBuilder.Append(' ');
                    }
                    resultBuilder.Append(classes[i]);
                }
            }
            return resultBuilder.ToString();
        }
    }

    /// <summary>
    /// The menu item info class.
    /// </summary>
    public class MainMenuItem
    {
        /// <summary>
        /// The menu item text.
        /// </summary>
        private string text;

        /// <summary>
        /// The menu item URL.
        /// </summary>
        private string url;

        /// <summary>
        /// The css class of the menu item.
        /// </summary>
        private string cssClass;

        /// <summary>
        /// The type of the menu item.
        /// </summary>
        private MainMenuItemType type;

        /// <summary>
        /// Gets or sets the CSS class of the menu item.
        /// </summary>
        /// <value>The CSS class.</value>
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the mneu item.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL of the menu item.
        /// </summary>
        /// <value>The URL.</value>
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the menu item.
        /// </summary>
        /// <value>The type.</value>
        public MainMenuItemType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
    }
}

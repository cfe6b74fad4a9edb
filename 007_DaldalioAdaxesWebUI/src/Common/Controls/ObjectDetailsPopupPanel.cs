/*
 * Builds a popup panel for one directory object. It shows the object's name, a menu of operations
 * (send mail, print, favorite), an icon or photo linking to the object's view page, and a short
 * info block. CreateChildControls builds the fixed control tree. DataBind must be called after
 * DataSource is assigned; it fills that tree and hides operations that are disabled for the object
 * type or do not apply to the object. If DataSource is null at binding time, the whole control is
 * hidden. TriggerElementID is required and is passed to the client component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Favorites.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [
        ClientScriptComponentType("Daldalio.Adaxes.ObjectDetailsPopupPanel"),
        ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ObjectDetailsPopupPanel.js")
    ]
    public class ObjectDetailsPopupPanel : ScriptControlBase, INamingContainer
    {
        /// <summary>
        /// Every part-specific class name is built from this prefix, so the stylesheet rules must
        /// follow the same "objDetailsPnl-" naming.
        /// </summary>
        private const string defaultCssClass = "objDetailsPnl";
        private const string topPanelCssClass = defaultCssClass + "-topPnl";
        private const string objectNameLabelCssClass = defaultCssClass + "-objNameLbl";
        private const string operationsPanelCssClass = defaultCssClass + "-opsPnl";
        private const string contentPanelCssClass = defaultCssClass + "-contentPnl";
        private const string iconPanelCssClass = defaultCssClass + "-iconPnl";
        private const string objectDescriptionPanelCssClass = defaultCssClass + "-objDescriptionPnl";

        // Needed for selecting properties to preload for this control
        internal static readonly string[] RequiredProperties = new string[]
        {
            "objectClass",
            "objectGuid",

            // person-specific properties
            "description",
            "mail",
            "title",
            "l",
            "telephoneNumber",
            "mobile", 
            "facsimileTelephoneNumber", 
            // UserAccountControl is needed for determining the 'enabled/disabled' state.
            "userAccountControl",
            // AccountExpires is needed for checking if the account is expired.
            "accountExpires"
        };

        /// <summary>
        /// These child-control fields are null until CreateChildControls runs. DataBind calls
        /// EnsureChildControls before anything reads them.
        /// </summary>
        private Label objectNameLabel;
        private Panel operationsPanel;
        private Panel sendMailOperationPanel;
        private HyperLink sendMailOperationLink;
        private Panel printOperationPanel;
        private HyperLink printOperationLink;
        private Panel favoritePanel;
        private FavoriteSwitch favoriteSwitch;

        private Panel iconPanel;
        private Panel objectDescriptionPanel;

        /// <summary>
        /// Held only in a field, not in view state, so it must be reassigned and rebound on each
        /// request that renders the control.
        /// </summary>
        private DirectoryObjectInfo dataSource;

        protected override void CreateChildControls()
        {
            // The top panel holds the name label and the operations menu. The content panel added
            // further down holds the icon and the description.
            var topPanel = new Panel();
            Controls.Add(topPanel);
            topPanel.CssClass = topPanelCssClass + " clear";
            objectNameLabel = new Label();
            topPanel.Controls.Add(objectNameLabel);
            objectNameLabel.CssClass = objectNameLabelCssClass;
            operationsPanel = new Panel();
            topPanel.Controls.Add(operationsPanel);
            operationsPanel.CssClass = operationsPanelCssClass + " menu";

            // The order in which items are added to operationsPanel matters: send mail first,
            // print second, favorites last. MarkLastVisibleOperationPanel scans from the end of
            // that list.
            InitOperationPanel(
                6, 
                global::Resources.Strings.SendMail,
                operationsPanel, 
                out sendMailOperationPanel, out sendMailOperationLink);
            InitOperationPanel(
                7,
                global::Resources.Strings.Print, 
                operationsPanel, 
                out printOperationPanel, out printOperationLink);
            // The print page opens in a new browser window.
            printOperationLink.Target = "_blank";

            favoritePanel = new Panel();
            operationsPanel.Controls.Add(favoritePanel);
            favoritePanel.CssClass = "item";
            // The favorite switch shows the active star when the object is a favorite and the
            // plain star when it is not.
            favoriteSwitch = new FavoriteSwitch();
            favoritePanel.Controls.Add(favoriteSwitch);
            favoriteSwitch.OnIconUrl = CommonImages.BuildImageUrl("star.active.png");
            favoriteSwitch.OffIconUrl = CommonImages.BuildImageUrl("star.png");

            var contentPanel = new Panel();
            Controls.Add(contentPanel);
            contentPanel.CssClass = contentPanelCssClass;

            iconPanel = new Panel();
            contentPanel.Controls.Add(iconPanel);
            iconPanel.CssClass = iconPanelCssClass;

            objectDescriptionPanel = new Panel();
            contentPanel.Controls.Add(objectDescriptionPanel);
            objectDescriptionPanel.CssClass = objectDescriptionPanelCssClass;
        }

        /// <summary>
        /// Adds an "item" panel to operationsPanel containing a hyperlink that wraps a standard
        /// operation icon. Both the panel and the link are returned through out parameters so
        /// binding can later set visibility and NavigateUrl.
        /// </summary>
        private static void InitOperationPanel(
            int iconIndex,
            string tooltip,
            Panel operationsPanel, out Panel operationPanel, out HyperLink operationLink)
        {
            operationPanel = new Panel();
            operationsPanel.Controls.Add(operationPanel);
            operationPanel.CssClass = "item";

            operationLink = new HyperLink();
            operationPanel.Controls.Add(operationLink);
            operationLink.ToolTip = tooltip;
            var operationIcon = new OperationIcon();
            operationLink.Controls.Add(operationIcon);
            operationIcon.IconType = OperationIconType.Standard;
            operationIcon.IconIndex = iconIndex;
        }

        /// <summary>
        /// Raises DataBinding, then makes sure the child controls exist, then binds them. Without
        /// EnsureChildControls, DataBindChildren would dereference null fields.
        /// </summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            EnsureChildControls();
            DataBindChildren();
        }

        protected override void DataBindChildren()
        {
            // With no data source the control is hidden and the child controls are left untouched.
            if (dataSource == null)
            {
                Visible = false;
                return;
            }

            // handle structural changes like visualization of certain panels in this method
            objectNameLabel.Text = HttpUtility.HtmlEncode(dataSource.Name);

            // Wraps the ASP.NET context for the operation manager, which supplies the standard
            // operations that are disabled per object type.
            var httpContext = HttpContextImpl.GetCurrent(Context);
            var directoryObjectOperationManager = DirectoryObjectOperationManager.GetInstance(httpContext);

            var disabledStandardOperations 
                = directoryObjectOperationManager.GetDisabledStandardOperationNames(dataSource.ObjectType);
            // Each binder looks up its own name in this set: "sendMail" or "print".
            DataBindSendMailOperationPanel(disabledStandardOperations);
            DataBindPrintOperationPanel(disabledStandardOperations);
            DataBindFavoritesPanelPanel();
            // Must run after the three binders above, because it tags the last panel that is
            // visible at this moment.
            MarkLastVisibleOperationPanel();

            // the following ones are only NOT structural - i.e. they can be re-bound after initialization
            DataBindIconPanel();
            // The icon and info binders clear their panels and rebuild them, so calling them again
            // does not duplicate content.
            DataBindInfoPanel();
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Appends "pane", "defaultPane" and "objDetailsPnl" after whatever classes the base class
        /// adds.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
                throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, "pane");
            HtmlUtils.AddCssClass(cssClassBuilder, "defaultPane");
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        // is supplied via Data Binding, so no need to call it recursively to our "children"
        public DirectoryObjectInfo DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        [
            DefaultValue(""),
            ClientPropertyName("triggerElementID"),
            ClientProperty,
            RequiredProperty,
            IDReferenceProperty
        ]
        public string TriggerElementID
        {
            // Stored in view state. It is marked required and sent to the client as
            // triggerElementID, the element the popup is attached to.
            get { return ViewStateAccessor.GetValue("TriggerElementID", String.Empty); }
            set { ViewStateAccessor.SetValue("TriggerElementID", value); }
        }

        private void DataBindSendMailOperationPanel(HashSet<string> disabledOperations)
        {
            // Send mail is hidden in two cases: the operation is disabled, or the object has no
            // mail property. Otherwise the link points to SendMail.aspx with the address and the
            // current raw URL as ReturnUrl.
            if (disabledOperations.Contains("sendMail"))
            {
                sendMailOperationPanel.Visible = false;
                return;
            }

            if (!dataSource.Contains("mail"))
            {
                sendMailOperationPanel.Visible = false;
                return;
            }

            sendMailOperationPanel.Visible = true;
            var queryParams = new System.Collections.Specialized.NameValueCollection();
            queryParams.Add("email", dataSource.GetPropertyValue<string>("mail"));
            queryParams.Add("ReturnUrl", Context.Request.RawUrl);
            sendMailOperationLink.NavigateUrl = UrlBuilder.BuildUrl("~/SendMail.aspx", queryParams);
        }

        private void DataBindPrintOperationPanel(HashSet<string> disabledOperations)
        {
            // Print is hidden only when it is disabled. The link passes the object's path to
            // PrintObject.aspx.
            if (disabledOperations.Contains("print"))
            {
                printOperationPanel.Visible = false;
                return;
            }

            printOperationPanel.Visible = true;
            var queryParams = new System.Collections.Specialized.NameValueCollection();
            queryParams.Add("path", dataSource.Path.ToString());
            printOperationLink.NavigateUrl = UrlBuilder.BuildUrl("~/PrintObject.aspx", queryParams);
        }

        private void DataBindFavoritesPanelPanel()
        {
            // A global configuration switch turns the favorites item off for every object.
            var webInterfaceConfiguration = WebInterfaceSection.ReadOnlyInstance;
            if (!webInterfaceConfiguration.MyFavoritesComponent.Enabled)
            {
                // Disable 'Favorites' functionality
                favoritePanel.Visible = false;
                return;
            }
            
            favoritePanel.Visible = true;

            // ObjectId is assigned only when the object carries an objectGuid. ObjectName is
            // always set from the object's name.
            if (dataSource.Contains("objectGuid"))
            {
                favoriteSwitch.ObjectId = dataSource.GetPropertyValue<byte[]>("objectGuid");
            }
            favoriteSwitch.ObjectName = this.dataSource.Name;
        }

        private void MarkLastVisibleOperationPanel()
        {
            // Walks the menu from the end and adds "last" to the first visible Panel it finds,
            // then stops. Children that are not Panels are skipped. For example, if favorites is
            // hidden, the print item gets "last".
            for (int i = this.operationsPanel.Controls.Count - 1; i >= 0; i--)
            {
                var ctrl = this.operationsPanel.Controls[i] as Panel;
                if (ctrl != null && ctrl.Visible)
                {
                    HtmlUtils.AddCssClass(ctrl, "last");
                    break;
                }
            }
        }

        private void DataBindIconPanel()
        {
            // clear icon panel's controls
            iconPanel.ClearControls();

            // The whole icon area is a link to ViewObject.aspx for the object's path, with a "view
            // details" tooltip.
            var link = new HyperLink();
            iconPanel.Controls.Add(link);
            link.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", dataSource.Path.ToString());
            link.ToolTip = global::Resources.Strings.ViewDetails;

            if (AdsiSchemaHelper.IsPerson(dataSource)) // use photo for Person objects
            {
                var userPhotoViewer = new UserPhotoViewer();
                link.Controls.Add(userPhotoViewer);
                // Passing true makes the photo viewer defer loading the image to client script
                // instead of setting it directly.
                userPhotoViewer.DataBind(dataSource, true);
            }
            else // use icon for non-Person objects
            {
                // Objects that are not persons get their big type icon at a fixed 32 by 32 pixels.
                var image = new Image();
                link.Controls.Add(image);
                image.Width = 32;
                image.Height = 32;

                image.ImageUrl = CommonImages.BuildObjectTypeIconUrl(dataSource.Icons.Big);
            }
        }

        private void DataBindInfoPanel()
        {
            // clear objectDescriptionPanel's controls (we'll use it to accommodate
            // different previews, for User-objects, e.g. show additional information
            // such as e-mail)
            objectDescriptionPanel.ClearControls();

            // Persons get one row per contact property. Any other object gets its description,
            // HTML-encoded.
            if (AdsiSchemaHelper.IsPerson(dataSource)) 
            {
                // for Person objects show informative preview
                // i.e. display SMTP address and other info
                var viewContext = new ValueViewContext(dataSource);
                // These three rows carry no prefix label. The phone rows are prefixed with a
                // localized Work, Mobile or Fax label.
                AddPanelForPersonProperty("mail", null, viewContext);
                AddPanelForPersonProperty("title", null, viewContext);
                AddPanelForPersonProperty("l", null, viewContext);
                AddPanelForPersonProperty("telephoneNumber", global::Resources.Strings.Work, viewContext);
                AddPanelForPersonProperty("mobile", global::Resources.Strings.Mobile, viewContext);
                AddPanelForPersonProperty("facsimileTelephoneNumber", global::Resources.Strings.Fax, viewContext);
            }
            else // for non-Person preview just show object's description
            {
                var label = new Label();
                objectDescriptionPanel.Controls.Add(label);
                label.Text = HttpUtility.HtmlEncode(dataSource.GetPropertyValue<string>("description"));
            }
        }

        /// <summary>
        /// The value may be null. The page's value processor for the property name creates a viewer
        /// for it, and when no viewer is returned the property adds no row at all.
        /// </summary>
        private void AddPanelForPersonProperty(
            string propertyName, string prefix, ValueViewContext viewContext)
        {
            var value = dataSource.GetPropertyValue<object>(propertyName);
            var valueProcessor = 
                ValueProcessorFactory
                    .GetCurrent(Page, true)
                    .GetValueProcessor(propertyName);
            var viewer = valueProcessor.ViewerAdapter.CreateViewer(viewContext, value, null);
            if (viewer == null)
                return;

            var panel = new Panel();
            objectDescriptionPanel.Controls.Add(panel);

            // The prefix label is added only for a non-empty prefix, and it comes before the
            // viewer.
            if (!String.IsNullOrEmpty(prefix))
            {
                var preLabel = new Label();
                panel.Controls.Add(preLabel);
                preLabel.Text = prefix;
            }

            panel.Controls.Add(viewer);
        }
    }
}

/*
 * Renders a row of icons that link to the object creation page, one for each configured object
 * type that the target container allows as a child. TargetObject must be set before OnLoad. OnLoad
 * hides the control when the target has no domain or no type qualifies; otherwise it binds the
 * type names to the repeater. The handler attached in OnInit then fills each item's icon, tooltip
 * and link, and marks the final item with a "last" CSS class.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Create Child Type repeater.
    /// </summary>    
    public class CreateNewRepeater : System.Web.UI.UserControl
    {
        private BoundDirectoryObjectInfo targetObject;

        protected System.Web.UI.WebControls.Repeater Repeater;

        public BoundDirectoryObjectInfo TargetObject
        {
            get
            {
                return this.targetObject;
            }

            set
            {
                this.targetObject = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.Repeater.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Repeater_ItemDataBound);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Build the list of displayed creators - object types we can create in this container.
            if (string.IsNullOrEmpty(AdsiHelper.GetObjectDomain(this.TargetObject.Path)))
            {
                // A path that yields a null or empty domain hides the whole control, and nothing
                // is bound.
                this.Visible = false;
                return;
            }

            // get allowed child object types based on the current permissions
            List<string> allowedCreators = new List<string>();

            // The types follow the configured order. A type qualifies only if the target's
            // permissions allow creating it as a child and its ObjectCreator element is actually
            // present in the configuration, not just defaulted.
            foreach (DirectoryObjectTypeElement allowedCreator in Daldalio.Adaxes.Web.Configuration.WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes)
            {
                if (this.TargetObject.AllowedOperationsInfo.CanChildObjectBeCreated(allowedCreator.Name)
                    && ((System.Configuration.ConfigurationElement)allowedCreator.ObjectCreator).ElementInformation.IsPresent)
                {
                    allowedCreators.Add(allowedCreator.Name);
                }
            }

            // With no qualifying type the control is hidden, so an empty strip is never rendered.
            if (allowedCreators.Count > 0)
            {
                this.Repeater.DataSource = allowedCreators;
                this.Repeater.DataBind();
            }
            else
            {
                this.Visible = false;
            }
        }

        private void Repeater_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e) 
        {
            // Header, footer and separator items carry no data item and are skipped.
            if (e.Item.ItemType != System.Web.UI.WebControls.ListItemType.Item &&
                e.Item.ItemType != System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                return;
            }

            string objectTypeName = (string)e.Item.DataItem;
            string objectTypeIconResourceName = DirectoryObjectTypeIconManager.Instance.GetCreateIcon(objectTypeName);
            System.Web.UI.WebControls.Image icon = (System.Web.UI.WebControls.Image)e.Item.FindControl("Icon");
            System.Web.UI.WebControls.HyperLink link = (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("Link");

            // An item whose template lacks either the Icon or the Link control is left unfilled.
            if (icon == null || link == null)
            {
                return;
            }

            icon.ImageUrl = CommonImages.BuildObjectTypeIconUrl(objectTypeIconResourceName);

            // The creation link carries the container path, the object type name and the current
            // raw request URL as ReturnUrl.
            NameValueCollection values = new NameValueCollection();
            values.Add("path", this.TargetObject.Path.ToString());
            values.Add("objectType", objectTypeName);
            values.Add("ReturnUrl", this.Context.Request.RawUrl);

            link.NavigateUrl = UrlBuilder.BuildUrl("~/CreateObject.aspx", values);

            // set text and tooltip
            string displayName = AdsiSchemaHelper.GetObjectClassDisplayName(objectTypeName);
            icon.AlternateText = displayName;
            link.ToolTip = displayName;

            // if the last element add CSS class named "last"
            if (e.Item.ItemIndex == ((System.Collections.ICollection)this.Repeater.DataSource).Count - 1)
            {
                // Reached only for the item at the bound list's count minus one; with three types,
                // the item at index 2 gets the "last" class.
                System.Web.UI.WebControls.Panel itemPnl = (System.Web.UI.WebControls.Panel)e.Item.FindControl("ItemPnl");
                HtmlUtils.AddCssClass(itemPnl, "last");
            }
        }
    }
}

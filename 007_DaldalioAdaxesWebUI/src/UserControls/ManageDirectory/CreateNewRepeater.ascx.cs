/*
 * Lists the object types that may be created under a target object, each as an icon and a link to
 * the creation page. The owning control must set TargetObjectContext before this control loads.
 * OnLoad reads the allowed types from the target's directory object, and ItemDataBound builds each
 * link from the target's ADS path. A type is kept only when web configuration knows it and names
 * an object creator for it. If no type is kept, the control hides itself.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// A user control that displays types of objects that could be created relative to the target object.
    /// Allows to navigate to the appropriate Object Creator page.
    /// </summary>
    public class CreateNewRepeater : UserControl
    {
        private DirectoryObjectContext targetObjectContext;
        protected Repeater Repeater;

        #region Public Properties (1)

        public DirectoryObjectContext TargetObjectContext
        {
            get
            {
                return this.targetObjectContext;
            }

            set
            {
                this.targetObjectContext = value;
            }
        }

        #endregion

        #region Protected Methods (2)

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The handler is attached in OnInit, so it is in place before the DataBind call in
            // OnLoad raises ItemDataBound.
            this.Repeater.ItemDataBound += Repeater_ItemDataBound;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            List<DirectoryObjectType> createableTypes = new List<DirectoryObjectType>();
            // The directory object must implement IAdmAllowedOperationsInfo, or this cast throws.
            IAdmAllowedOperationsInfo pallowedOperationsInfo = (IAdmAllowedOperationsInfo)TargetObjectContext.DirectoryObject;
            // The array order is kept, so the links appear in the order the directory object
            // reports the types.
            string[] allowedObjectTypes = (string[])pallowedOperationsInfo.ObjectTypesAllowedToCreate;
            for (int i = 0; i < allowedObjectTypes.Length; i++)
            {
                DirectoryObjectType objectType = WebConfig.Current.GetObjectType(allowedObjectTypes[i]);
                // A type is skipped when WebConfig has no entry for it or its ObjectCreator is
                // empty. For example, allowed types user and foo, with only user configured with a
                // creator, bind just user.
                if (objectType != null && !string.IsNullOrEmpty(objectType.ObjectCreator))
                {
                    createableTypes.Add(objectType);
                }
            }

            if (createableTypes.Count > 0)
            {
                Repeater.DataSource = createableTypes;
                Repeater.DataBind();
            }
            else
            {
                // With nothing to list, the repeater is never bound and the whole control,
                // including its static markup, is not rendered.
                Visible = false;
            }
        }

        #endregion

        #region Event Handlers (1)

        void Repeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows have no data item, so only item and
            // alternating-item rows are filled.
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
            {
                return;
            }

            DirectoryObjectType objectType = (DirectoryObjectType)e.Item.DataItem;

            string iconFileName = objectType.GetIcon( DirectoryObjectIconType.StateCreate );
            
            if (iconFileName == null)
            {
                // Fallback file used when the type defines no create-state icon.
                iconFileName = "unknown.create.png";
            }

            Image icon = (Image)e.Item.FindControl( "Icon" );
            HyperLink link = (HyperLink)e.Item.FindControl( "Link" );

            // If the item template lacks either control, the row is left as the markup produced
            // it.
            if (icon == null || link == null)
            {
                return;
            }

            // The Icon's ImageUrl from markup serves as the base path. VirtualPathUtility.Combine
            // replaces its last segment unless it ends in a slash, so a base of "~/Images/" gives
            // "~/Images/unknown.create.png".
            icon.ImageUrl = VirtualPathUtility.Combine(icon.ImageUrl, iconFileName);
            icon.AlternateText = objectType.Name;

            IDictionary<string, string> urlParams = new Dictionary<string, string>();
            urlParams.Add("path", this.TargetObjectContext.Snapshot.AdsPath);
            urlParams.Add("objectType", objectType.Name);

            // The link passes path and objectType as query parameters to CreateObject.aspx. The
            // link text is the schema display name, while the alt text above uses the raw type
            // name.
            link.NavigateUrl = UrlBuilder.BuildUrl("~/CreateObject.aspx", urlParams);
            link.Text = AdsiSchemaHelper.GetObjectClassDisplayName(objectType.Name);
        }

        #endregion
    }
}

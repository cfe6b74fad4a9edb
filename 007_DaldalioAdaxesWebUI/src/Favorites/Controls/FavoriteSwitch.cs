/*
 * Client script control that shows and toggles whether a directory object is in the current user's
 * favorites. It renders an anchor around an image whose URL is the on or off icon, chosen from the
 * user's favorites at render time. The same state, the base64 object GUID and a callback handler
 * key are passed to the FavoriteSwitch client component. All settable properties live in view
 * state, so they survive postbacks. Without an ObjectId the switch always shows as off and sends
 * no objectId to the client.
 */
using System;
using System.Security.Permissions;
using System.Web;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Favorites.Controls;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;

namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
    [ClientScriptComponentType("Daldalio.Adaxes.FavoriteSwitch")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Favorites/FavoriteSwitch.js")]
    [RequiredScript(typeof(BalloonExtender))]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class FavoriteSwitch : ScriptControlBase, IFavoriteSwitch
    {
        private Image image;

        protected override void CreateChildControls()
        {
            this.image = new Image();
            Controls.Add(image);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            // The icon is chosen during Render rather than earlier, so it reflects favorites
            // changes made during the same request's event handling.
            if (this.IsObjectInFavorites)
            {
                this.image.ImageUrl = this.OnIconUrl;
            }
            else
            {
                this.image.ImageUrl = this.OffIconUrl;
            }
            base.Render(writer);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.A;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            base.AddAttributesToRender(writer);

            // The href does nothing when followed. It makes the anchor clickable while leaving the
            // click handling to the client component.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:{}");
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            // The handler key tells the client component which server callback handler processes
            // toggle requests.
            descriptor.AddProperty("callbackRequestHandlerKey", "FavoriteTriggerHandler");
            descriptor.AddProperty("on", this.IsObjectInFavorites);
            if(this.ObjectId != null)
            {
                // The binary object ID is base64-encoded so it can be serialised to the client as
                // a string. When ObjectId is null, the property is left out entirely.
                descriptor.AddProperty("objectId", Convert.ToBase64String(this.ObjectId));
            }
        }

        #region IFavoriteSwitch members

        [Web.UI.Common.RequiredProperty]
        [ClientProperty]
        [ClientPropertyName("onIconUrl")]
        [UrlProperty]
        public string OnIconUrl
        {
            get { return this.ViewStateAccessor.GetValue<string>("OnIconUrl", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("OnIconUrl", value); }
        }

        [UrlProperty]
        [Web.UI.Common.RequiredProperty]
        [ClientProperty]
        [ClientPropertyName("offIconUrl")]
        public string OffIconUrl
        {
            get { return this.ViewStateAccessor.GetValue<string>("OffIconUrl", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("OffIconUrl", value); }
        }

        public byte[] ObjectId
        {
            get { return this.ViewStateAccessor.GetValue<byte[]>("ObjectId", null); }
            set { this.ViewStateAccessor.SetValue<byte[]>("ObjectId", value); }
        }

        [ClientProperty]
        [ClientPropertyName("objectName")]
        [Web.UI.Common.RequiredProperty]
        public string ObjectName
        {
            get { return this.ViewStateAccessor.GetValue<string>("ObjectName", string.Empty); }
            set { this.ViewStateAccessor.SetValue<string>("ObjectName", value); }
        }

        #endregion

        #region IControl members

        event EventHandler Web.Common.Controls.IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler Web.Common.Controls.IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler Web.Common.Controls.IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion

        /// <summary>
        /// Queries the current user's favorites on every access. A render that also builds the
        /// script descriptor performs that check twice.
        /// </summary>
        private bool IsObjectInFavorites
        {
            get
            {
                if(this.ObjectId == null)
                {
                    return false;
                }

                AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(HttpContextImpl.GetCurrent(this.Context));
                return userInfo.FavoritesAccessor.IsObjectInFavorites(this.ObjectId);
            }
        }
    }
}

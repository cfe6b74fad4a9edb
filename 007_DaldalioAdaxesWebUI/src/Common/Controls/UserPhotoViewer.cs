/*
 * Shows a directory object's photo, fetched from ObjectImage.ashx by the object's path, along with
 * an overlay icon chosen by DirectoryObjectOverlay. DataBind picks one of two renderings: IE 6 to
 * 8 get an img child element, and other browsers get a CSS background image on the panel. When
 * loading is postponed, the image URL is attached to the element as an expando attribute rather
 * than set on it. A registered script function later moves that URL into place and clears it. The
 * explicit interface members forward to the class's own DataBind and events.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls;

using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class UserPhotoViewer 
        : OverlayablePanel
        , Daldalio.Adaxes.Web.Common.Controls.IUserPhotoViewer
        , Daldalio.Adaxes.Web.Common.Controls.IControl
    {
        /// <summary>
        /// OnInit applies this 80 by 80 size to the panel.
        /// </summary>
        internal const int DefaultWidth = 80;
        internal const int DefaultHeight = 80;
        private const string defaultCssClass = "userPhotoViewer";

        /// <summary>
        /// The registered script finds the legacy image through the literal selector
        /// ".userPhotoViewerLegacyIE-img". That selector must stay equal to legacyIEImageCssClass.
        /// </summary>
        private const string legacyIECssClass = "userPhotoViewerLegacyIE";
        private const string legacyIEImageCssClass = legacyIECssClass + "-img";

        #region IUserPhotoViewer Members

        void 
            Daldalio.Adaxes.Web.Common.Controls.IUserPhotoViewer.DataBind(
                DirectoryObjectInfo directoryObjectInfo, bool postponeImageLoading)
        {
            DataBind(directoryObjectInfo, postponeImageLoading);
        }

        #endregion

        #region IControl Members

        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }

        #endregion

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // By default "big" overlays are ok for photo viewer.
            this.OverlayIconCssClass = "directoryObjOverlayBig";
            // These are the overlay icon sizes used with the "big" overlay style.
            this.OverlayIconWidth = 11;
            this.OverlayIconHeight = 11;

            // Ensure the control has the necessary size to show the image.
            this.Width = DefaultWidth;
            // In the legacy branch, the panel's width is also copied onto its img child.
            this.Height = DefaultHeight;
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
                throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        private bool IsLegacyIE
        {
            get 
            {
                // True only when the browser reports "IE" with a version starting "6.", "7." or
                // "8.", using an ordinal match. For example, "8.0" matches and "9.0" does not.
                return
                    (Context.Request.Browser.Browser == "IE") &&
                    (Context.Request.Browser.Version.StartsWith("6.", StringComparison.Ordinal)
                     || Context.Request.Browser.Version.StartsWith("7.", StringComparison.Ordinal)
                     || Context.Request.Browser.Version.StartsWith("8.", StringComparison.Ordinal));
            }
        }

        public void DataBind(DirectoryObjectInfo dataSource, bool postponeImageLoading)
        {
            if (dataSource == null) 
                throw new ArgumentNullException("dataSource");

            // The script block is registered under a fixed key, so one copy serves every viewer on
            // the page. The last argument makes ASP.NET wrap it in script tags. The function
            // prefers BackgroundImageUrl over LegacyIEImageUrl and clears whichever one it uses,
            // so calling it a second time changes nothing.
            if (postponeImageLoading)
            {
                ScriptManager.RegisterClientScriptBlock(
                    this, typeof(UserPhotoViewer),
                    "UserPhotoViewer_PostponeImageLoading",
@"function Daldalio_Adaxes_UserPhotoViewer_LoadImage(ctrl)
{
    if (ctrl.BackgroundImageUrl != null)
    {
        $(ctrl).css('background-image', 'url(' + ctrl.BackgroundImageUrl + ')');
        ctrl.BackgroundImageUrl = null;
    }
    else if (ctrl.LegacyIEImageUrl != null)
    {
        $(ctrl).children('.userPhotoViewerLegacyIE-img').attr('src', ctrl.LegacyIEImageUrl);
        ctrl.LegacyIEImageUrl = null;
    }
}",
                    postponeImageLoading);
            }

            if (IsLegacyIE)
            {
                // Existing children are removed first, so binding again leaves exactly one img.
                Controls.Clear();

                CssClass = HtmlUtils.AddCssClass(CssClass, legacyIECssClass);

                var imgCtrl = new Image();
                Controls.Add(imgCtrl);
                imgCtrl.CssClass = legacyIEImageCssClass;

                // For the legacy branch, the handler URL is built with UrlBuilder and the path as
                // a query parameter.
                string url = UrlBuilder.BuildUrl("~/ObjectImage.ashx", "path", dataSource.Path.ToString());
                if (!postponeImageLoading)
                {
                    imgCtrl.ImageUrl = url;
                }
                else
                {
                    // The URL is resolved to a client path because the script copies it straight
                    // into the img src. The final true asks for the value to be encoded.
                    ScriptManager.RegisterExpandoAttribute(
                        this,
                        ClientID,
                        "LegacyIEImageUrl",
                        ResolveClientUrl(url),
                        true);
                }
                imgCtrl.Width = Width;
            }
            else
            {
                // Other browsers use a background image. Its URL is built by
                // GenerateBackgroundImageUrl rather than UrlBuilder.
                String imgUrl = GenerateBackgroundImageUrl(dataSource.Path.ToString());
                if (!postponeImageLoading)
                {
                    Style[HtmlTextWriterStyle.BackgroundImage] = imgUrl;
                }
                else
                {
                    ScriptManager.RegisterExpandoAttribute(
                        this, ClientID, "BackgroundImageUrl", imgUrl, true);
                }
            }

            // The overlay index is set on both paths, after the image is configured.
            OverlayIconIndex = DirectoryObjectOverlay.GetOverlayIndex(dataSource);
        }

        private string GenerateBackgroundImageUrl(string targetObjectPathArg)
        {
            // Builds the handler's client path followed by "?path=". The object path is
            // URL-encoded and then passed through HtmlUtils.EncodeCssUri.
            StringBuilder urlBuilder = new StringBuilder();
            urlBuilder.Append(ResolveClientUrl("~/ObjectImage.ashx"));
            urlBuilder.Append("?");
            urlBuilder.Append("path");
            urlBuilder.Append("=");
            urlBuilder.Append(
                HtmlUtils.EncodeCssUri(HttpUtility.UrlEncode(targetObjectPathArg)));

            return urlBuilder.ToString();
        }
    }
}

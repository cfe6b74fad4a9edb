/*
 * Extends the ASP.NET LinkButton with an opt-in rendering mode in which the anchor gets href "#"
 * and the postback script is placed in onclick. Without that mode it renders like the base
 * control. The explicit IControl members forward to the inherited context, page, URL resolution
 * and lifecycle events.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class LinkButton : System.Web.UI.WebControls.LinkButton, ILinkButton
    {
        #region Implementation of IControl

        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            get { return (IPage)Page; }
        }

        #endregion

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Checked before either branch so both paths fail the same way on a null writer.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (useOnClickSubmitBehavior)
            {
                // The "#" href is queued before the base attributes so the anchor still has a link
                // target once the postback moves to onclick.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                base.AddAttributesToRender(writer);
                // Only an enabled control on a page gets an onclick; a disabled one, or one
                // without a page, keeps just the "#" link.
                if (IsEnabled && Page != null)
                {
                    PostBackOptions postBackOptions = GetPostBackOptions();
                    // Stays empty if GetPostBackOptions returns null, in which case an empty
                    // onclick attribute is written.
                    String postBackEventReference = String.Empty;
                    if (postBackOptions != null)
                    {
                        // The true argument registers the reference for event validation, so the
                        // page accepts the postback this script raises.
                        postBackEventReference = Page.ClientScript.GetPostBackEventReference(postBackOptions, true);
                    }
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, postBackEventReference);
                }
            }
            else
            {
                base.AddAttributesToRender(writer);
            }
        }

        /// <summary>
        /// Defaults to false, so the base rendering is used unless a caller or markup sets
        /// UseOnClickSubmitBehavior. The value is kept in a plain field rather than ViewState, so
        /// it must be set again on every request.
        /// </summary>
        private bool useOnClickSubmitBehavior = false;

        /// <summary>
        /// If set to TRUE, the link will use OnClick submittion behavior
        /// (Button.UseSubmitBehavior == false).
        /// </summary>
        public bool UseOnClickSubmitBehavior
        {
            get { return useOnClickSubmitBehavior; }
            set { useOnClickSubmitBehavior = value; }
        }

        #region Implementation of IControl

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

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

        #endregion
    }
}

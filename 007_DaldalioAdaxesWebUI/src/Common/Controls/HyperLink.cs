/*
 * Adapts the ASP.NET HyperLink so it can be passed around as IHyperLink. The IControl members
 * forward to the inherited Context, Page, ResolveUrl and lifecycle events. ClientVisible toggles
 * only the inline CSS display style. Because the interface members are explicit, callers reach
 * them only through an IHyperLink or IControl reference, while markup and code-behind keep using
 * the ordinary HyperLink API.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class HyperLink : System.Web.UI.WebControls.HyperLink, IHyperLink
    {
        #region Implementation of IControl

        IHttpContext IControl.Context
        {
            // Builds the wrapper through HttpContextImpl.GetCurrent on every read, passing the
            // inherited ASP.NET context.
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            // Direct cast, so a hosting page that does not implement IPage throws
            // InvalidCastException; while the control is not on a page this returns null.
            get { return (IPage)Page; }
        }

        #endregion

        public bool ClientVisible
        {
            // Reports visible unless the inline style holds exactly "none"; server-side Visible is
            // not consulted, so a control with Visible false still reads as client-visible.
            get { return Style[HtmlTextWriterStyle.Display] != "none"; }
            set 
            { 
                // Showing removes the display entry instead of writing a value, so whatever
                // display rule the stylesheet gives applies again.
                if (value)
                    Style.Remove(HtmlTextWriterStyle.Display);
                else
                    Style[HtmlTextWriterStyle.Display] = "none";
            }
        }

        #region Implementation of IHyperLink
        string IHyperLink.NavigateUrl 
        {
            get { return this.NavigateUrl; }
            set { this.NavigateUrl = value; }
        }
        string IHyperLink.Target 
        {
            get { return this.Target; }
            set { this.Target = value; }
        }
        #endregion

        #region Implementation of IControl

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// Each event accessor attaches the handler straight to the inherited event, so removing
        /// through the interface detaches the same delegate.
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

        #endregion
    }
}

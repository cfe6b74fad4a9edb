/*
 * Adapts the ASP.NET Label to ILabel by forwarding the explicit IControl members (context, page,
 * URL resolution and the Init, Load and PreRender events) to the inherited implementation, without
 * changing how the label renders.
 */
using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class Label : System.Web.UI.WebControls.Label, ILabel
    {
        #region Implementation of IControl

        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            // Throws InvalidCastException when the hosting page is not an IPage; yields null while
            // the label has no page.
            get { return (IPage)Page; }
        }

        #endregion

        #region Implementation of IControl

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// Handlers added through IControl attach to the inherited event, so both routes share one
        /// invocation list.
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

/*
 * Extends the ASP.NET UpdatePanel so it can also be used through the application's IUpdatePanel
 * and IControl interfaces. Each explicit interface member forwards to the inherited member, except
 * two. Context is wrapped through HttpContextImpl, and Page is cast to IPage.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class UpdatePanel : System.Web.UI.UpdatePanel, Daldalio.Adaxes.Web.Common.Controls.IUpdatePanel
    {
        #region IControl Members

        Daldalio.Adaxes.Web.Common.IHttpContext
            Daldalio.Adaxes.Web.Common.Controls.IControl.Context
        {
            get { return Daldalio.Adaxes.Web.Common.HttpContextImpl.GetCurrent(this.Context); }
        }

        Daldalio.Adaxes.Web.Common.Pages.IPage
            Daldalio.Adaxes.Web.Common.Controls.IControl.Page
        {
            // This is a direct cast, so it throws InvalidCastException when the hosting page does
            // not implement IPage.
            get { return (Daldalio.Adaxes.Web.Common.Pages.IPage)this.Page; }
        }

        string Daldalio.Adaxes.Web.Common.Controls.IControl.ResolveUrl(string relativeUrl)
        {
            return this.ResolveUrl(relativeUrl);
        }

        event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Init
        {
            // The interface events add and remove handlers on the control's own Init, Load and
            // PreRender events.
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

        #region IUpdatePanel Members

        void Daldalio.Adaxes.Web.Common.Controls.IUpdatePanel.Update()
        {
            this.Update();
        }

        bool Daldalio.Adaxes.Web.Common.Controls.IUpdatePanel.IsInPartialRendering
        {
            get { return this.IsInPartialRendering; }
        }

        public bool IsUpdating
        {
            // Reports the inherited RequiresUpdate flag, which is true when the panel's content is
            // to be refreshed during the current asynchronous postback.
            get { return this.RequiresUpdate; }
        }

        #endregion
    }
}

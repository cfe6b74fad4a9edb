/*
 * Base user control that exposes ASP.NET control members through the IControl abstraction, gives
 * lazy typed view-state access, and calls a localization hook on every load.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class UserControlBase : UserControl, IView, IControl
    {
        #region IControl Members
        /// <summary>
        /// Wraps the current HttpContext in the abstraction that the presenter side uses.
        /// </summary>
        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(this.Context); }
        }

        /// <summary>
        /// Only pages that implement IPage are supported; any other host page causes
        /// NotSupportedException.
        /// </summary>
        IPage IControl.Page
        {
            get
            {
                var p = this.Page as IPage;
                if (p == null)
                    throw new NotSupportedException();

                return p;
            }
        }
        
        string IControl.ResolveUrl(string relativeUrl)
        {
            return this.ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// These explicit events forward subscriptions to the real control events, so handlers
        /// attached through IControl fire in the normal page lifecycle.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }
        #endregion

        private ViewStateAccessor viewStateAccessor;

        /// <summary>
        /// Created on first use over this control's ViewState and reused afterwards.
        /// </summary>
        protected ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (this.viewStateAccessor == null)
                    this.viewStateAccessor = new ViewStateAccessor(this.ViewState);

                return this.viewStateAccessor;
            }
        }

        /// <summary>
        /// Runs after base OnLoad on every request, postbacks included, so derived classes can set
        /// localized text.
        /// </summary>
        protected virtual void InitLocalizationResources()
        {}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.InitLocalizationResources();
        }
    }
}

/*
 * Adapts the ASP.NET panel to the IPanel and IControl interfaces. It exposes the current context
 * and page through those interfaces and hides or shows itself on the client through the inline
 * display style. Child-control calls go straight to the Controls collection, and CssClass is
 * rebuilt during PreRender through the overridable BuildCssClass hook.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents a panel control.
    /// </summary>
    public class Panel : System.Web.UI.WebControls.Panel, IPanel
    {
        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            // The direct cast throws InvalidCastException if the hosting page does not implement
            // IPage.
            get { return (IPage)Page; }
        }

        public bool ClientVisible
        {
            get
            {
                // An unset display style reads as null, so a panel with no display style counts as
                // visible.
                return Style[HtmlTextWriterStyle.Display] != "none";
            }
            set
            {
                if (value)
                {
                    // Removing the style, rather than setting a value, lets the element fall back
                    // to its default display.
                    Style.Remove(HtmlTextWriterStyle.Display);
                }
                else
                {
                    Style[HtmlTextWriterStyle.Display] = "none";
                }
            }
        }

        public void AddControl(IControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // The control must derive from Control, or the cast throws InvalidCastException.
            Controls.Add((Control)control);
        }

        public void AddControlAt(int position, IControl control)
        {
            Controls.AddAt(position, (Control)control);
        }

        public void ClearControls()
        {
            Controls.Clear();
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Running after base.OnPreRender means changes made to CssClass by PreRender handlers
            // are included, since BuildCssClass starts from the current CssClass.
            StringBuilder cssClassBuilder = new StringBuilder();
            BuildCssClass(cssClassBuilder);
            CssClass = cssClassBuilder.ToString();
        }

        protected virtual void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }
            
            // Overrides call this first and then append their own classes.
            cssClassBuilder.Append(CssClass);
        }

        #region IControl Members

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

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
    }
}

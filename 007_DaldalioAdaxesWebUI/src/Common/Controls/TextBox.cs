/*
 * Extends the ASP.NET text box in three ways: an optional autocomplete=off attribute, keeping the
 * text of hidden or disabled boxes in control state, and accepting posted values while ReadOnly is
 * set. The explicit IControl members forward to the underlying control.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class TextBox : System.Web.UI.WebControls.TextBox, ITextBox
    {
        public bool AutoCompleteEnabled
        {
            get
            {
                object savedValue = ViewState["AutoCompleteEnabled"];
                if (savedValue == null)
                {
                    // When nothing is stored, autocomplete is allowed; only an explicit false adds
                    // the attribute.
                    return true;
                }

                return (bool)savedValue;
            }
            set
            {
                ViewState["AutoCompleteEnabled"] = value;
            }
        }
        

        IHttpContext IControl.Context
        {
            get { return HttpContextImpl.GetCurrent(Context); }
        }

        IPage IControl.Page
        {
            // The cast throws InvalidCastException when the hosting page does not implement IPage.
            get { return (IPage)Page; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Control state must be requested during Init for SaveControlState and
            // LoadControlState to be called.
            Page.RegisterRequiresControlState(this);
        }

        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                // A null saved state means nothing was stored, so Text from view state or the
                // postback is kept.
                Text = (string)savedState;
            }
        }

        protected override object SaveControlState()
        {
            // Text is saved only when it is non-empty and the box is hidden or disabled, including
            // disabled through a parent. Such a box posts no value, and control state persists
            // even when view state is turned off.
            if (!string.IsNullOrEmpty(Text) && (!Visible || !IsEnabled))
            {
                return Text;
            }

            return null;
        }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The base text box ignores the posted value while ReadOnly is set. The flag is
            // therefore cleared for the base call and restored in finally, even if the base call
            // throws.
            if (ReadOnly == true)
            {
                // Avoid problems when the textbox data is modified by client-side script
                this.ReadOnly = false;
                try
                {
                    return base.LoadPostData(postDataKey, postCollection);
                }
                finally
                {
                    this.ReadOnly = true;// restore the original value
                }
            }
            else
            {
                return base.LoadPostData(postDataKey, postCollection);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            if (AutoCompleteEnabled == false)
            {
                // Written together with the base attributes on the input tag, so the browser does
                // not offer stored entries for this field.
                writer.AddAttribute("autocomplete", "off");
            }
        }

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// These explicit IControl events forward to the control's own Init, Load and PreRender
        /// events.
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
    }
}

/*
 * Adapts the standard drop-down list to the IDropDownList abstraction, forwarding each interface
 * member to the matching built-in property and wrapping the current HttpContext. It also replaces
 * post-data loading so that only the first posted value is applied, after data binding has been
 * ensured.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class DropDownList: System.Web.UI.WebControls.DropDownList, IDropDownList
    {
        #region IDropDownList members

        IHttpContext IControl.Context
        {
            // Each read builds the wrapper through HttpContextImpl.GetCurrent from the control's
            // own context.
            get { return HttpContextImpl.GetCurrent(this.Context); }
        }

        Daldalio.Adaxes.Web.Common.Pages.IPage IControl.Page
        {
            // Direct cast: the hosting page must implement the Pages IPage interface, otherwise
            // this throws InvalidCastException.
            get { return (Daldalio.Adaxes.Web.Common.Pages.IPage)this.Page; }
        }

        bool IControl.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        bool IWebControl.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        string IDropDownList.DataTextField
        {
            get { return this.DataTextField; }
            set { this.DataTextField = value; }
        }

        string IDropDownList.DataTextFormatString
        {
            get { return this.DataTextFormatString; }
            set { this.DataTextFormatString = value; }
        }

        string IDropDownList.DataValueField
        {
            get { return this.DataValueField; }
            set { this.DataValueField = value; }
        }

        object IDropDownList.DataSource
        {
            get { return this.DataSource; }
            set { this.DataSource = value; }
        }

        string IDropDownList.SelectedValue
        {
            get { return this.SelectedValue; }
            set { this.SelectedValue = value; }
        }

        #endregion IDropDownList members

        #region Overrides

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(postDataKey, "postDataKey");
            if (postCollection == null)
                throw new ArgumentNullException("postCollection");

            string[] postedValues = postCollection.GetValues(postDataKey);
            // Binding first makes the item list exist before SelectedValue is assigned from the
            // posted data.
            this.EnsureDataBound();

            // Only the first posted value counts; a missing key or empty array leaves the
            // selection unchanged and reports no change. For example, with the current value "2",
            // a posted "3" sets "3" and returns true, so the framework raises the change event; a
            // posted "2" returns false.
            if (postedValues != null && postedValues.Length > 0)
            {
                string newValue = postedValues[0];
                if (!StringComparer.Ordinal.Equals(this.SelectedValue, newValue))
                {
                    this.SelectedValue = newValue;
                    return true;
                }
            }

            return false;
        }

        #endregion Overrides
    }
}

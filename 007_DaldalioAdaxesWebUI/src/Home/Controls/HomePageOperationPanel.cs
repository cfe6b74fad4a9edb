/*
 * Home page operation tile with two hyperlinks, one around the base class's icon and one carrying
 * the text, that share one URL, target and tooltip. An optional confirmation text adds the same
 * JavaScript confirm prompt to both links before navigation.
 */
using System;

using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Home.Controls
{
    public class HomePageOperationPanel : OperationPanel
    {
        /// <summary>
        /// View state key under which ConfirmationText is stored.
        /// </summary>
        private const string ConfirmationTextKey = "confirmationText";

        private HyperLink iconLink;
        private HyperLink contentLink;

        #region CreateChildControls method
        /// <summary>
        /// Base controls are created first, because the icon and content cells come from the base
        /// class.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // create the icon link and put the icon inside
            this.iconLink = new HyperLink();
            this.IconCell.Controls.Add(this.iconLink);

            // Moves the base icon inside the link, so clicking the icon navigates too.
            this.iconLink.Controls.Add(this.icon);

            // create the text link
            this.contentLink = new HyperLink();
            this.ContentCell.Controls.Add(this.contentLink);
        }
        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // An empty confirmation text leaves both links without an onclick handler.
            if (!string.IsNullOrEmpty(this.ConfirmationText))
            {
                // The text is encoded as a JavaScript string literal and inserted between double
                // quotes; returning false from confirm cancels the
                // navigation.
                string confirmationScript = @"javascript: return confirm(""" + System.Web.HttpUtility.JavaScriptStringEncode(this.ConfirmationText) + @""")";
                // Both links get the same handler, so a click on either one asks first.
                this.iconLink.Attributes["onclick"] = confirmationScript;
                this.contentLink.Attributes["onclick"] = confirmationScript;
            }
        }

        #region Properties

        /// <summary>
        /// Every property calls EnsureChildControls first, so the links exist even when it is set
        /// before CreateChildControls would normally run.
        /// </summary>
        public string OperationName
        {
            get
            {
                this.EnsureChildControls();
                return this.contentLink.Text;
            }
            set
            {
                this.EnsureChildControls();
                this.contentLink.Text = value;
            }
        }
        
        /// <summary>
        /// The getter reads only the text link; the setter writes both links so they stay in step.
        /// </summary>
        public string NavigateUrl
        {
            get
            {
                this.EnsureChildControls();

                return this.contentLink.NavigateUrl;
            }
            set
            {
                this.EnsureChildControls();

                this.iconLink.NavigateUrl = value;
                this.contentLink.NavigateUrl = value;
            }
        }
        
        /// <summary>
        /// Applied to both links, e.g. "_blank" opens either one in a new window.
        /// </summary>
        public string LinkTarget
        {
            get
            {
                this.EnsureChildControls();

                return this.contentLink.Target;
            }
            set
            {
                this.EnsureChildControls();
                
                this.iconLink.Target = value;
                this.contentLink.Target = value;
            }
        }

        /// <summary>
        /// The setter applies the tooltip to both links, and the getter reads it from the text
        /// link.
        /// </summary>
        public string LinkToolTip
        {
            get
            {
                this.EnsureChildControls();
                return this.contentLink.ToolTip;
            }
            set
            {
                this.EnsureChildControls();
                this.iconLink.ToolTip = value;
                this.contentLink.ToolTip = value;
            }
        }

        /// <summary>
        /// Kept in view state, so it survives postbacks; unset reads as an empty string.
        /// </summary>
        public string ConfirmationText
        {
          
            get { return this.ViewState.GetValue(ConfirmationTextKey, string.Empty); }
            set { this.ViewState.SetValue(ConfirmationTextKey, value); }
        }
        #endregion
    }
}

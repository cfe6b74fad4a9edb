using System;

using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    public class Footer : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Panel ProductNamePanel;
        protected System.Web.UI.WebControls.HyperLink ProductNameLink;
        protected System.Web.UI.WebControls.Panel CopyrightPanel;
        protected System.Web.UI.WebControls.Label CopyrightLabel;
        protected System.Web.UI.WebControls.Panel SetStartPagePanel;
        protected System.Web.UI.WebControls.LinkButton SetStartPageLinkButton;

        public event EventHandler SetStartPageLinkClick
        {
            add { Events.AddHandler(setStartPageLinkClickKey, value); }
            remove { Events.RemoveHandler(setStartPageLinkClickKey, value); }
        }

        public bool DisplaySetAsStartPageLink
        {
            get { return SetStartPagePanel.Visible; }
            set { SetStartPagePanel.Visible = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ProductNameLink.Text = Daldalio.Adaxes.AdaxesEnvironment.GetProductNameAndVersion(true, true);
            CopyrightLabel.Text = Resources.Strings.Copyright;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!SetStartPagePanel.Visible)
            {
                ProductNamePanel.Width = new System.Web.UI.WebControls.Unit(50, System.Web.UI.WebControls.UnitType.Percentage);
                CopyrightPanel.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
                CopyrightPanel.Width = new System.Web.UI.WebControls.Unit(50, System.Web.UI.WebControls.UnitType.Percentage);
            }
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            // Bubbled events from the start-page link button are caught here and raised as
            // SetStartPageLinkClick; returning true stops them from bubbling further, and any
            // other source goes on to the base.
            if (source == SetStartPageLinkButton)
            {
                OnSetStartPageLinkClick(EventArgs.Empty);
                return true;
            }

            return base.OnBubbleEvent(source, args);
        }

        protected virtual void OnSetStartPageLinkClick(EventArgs e)
        {
            EventHandler handler = Events[setStartPageLinkClickKey] as EventHandler;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        #region Static

        /// <summary>
        /// One shared key object identifies the handler entry in each footer's Events list.
        /// </summary>
        private static readonly object setStartPageLinkClickKey = new object();

        #endregion
    }
}

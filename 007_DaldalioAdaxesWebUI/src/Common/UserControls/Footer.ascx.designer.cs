namespace Daldalio.Adaxes.Web.UI.Common.UserControls {
    
    
    public partial class Footer {
        
        /// <summary>
        /// FooterPnl control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel FooterPnl;
        
        /// <summary>
        /// FooterContentPnl control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel FooterContentPnl;
    }
}

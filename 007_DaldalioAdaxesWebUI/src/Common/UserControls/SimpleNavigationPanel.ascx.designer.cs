namespace Daldalio.Adaxes.Web.UI.Common.UserControls {
    
    
    public partial class SimpleNavigationPanel {
        
        /// <summary>
        /// NamePanel control.
        /// </summary>
        protected global::Daldalio.Adaxes.Web.UI.Common.Controls.PanelWithoutID NamePanel;
        
        /// <summary>
        /// NameLabel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label NameLabel;
        
        /// <summary>
        /// BrowsePanel control.
        /// </summary>
        protected global::Daldalio.Adaxes.Web.UI.Common.Controls.PanelWithoutID BrowsePanel;
    }
}

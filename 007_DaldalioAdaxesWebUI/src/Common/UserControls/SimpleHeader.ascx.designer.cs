namespace Daldalio.Adaxes.Web.UI.Common.UserControls {
    
    
    public partial class SimpleHeader {
        
        /// <summary>
        /// IconPanel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel IconPanel;
        
        /// <summary>
        /// IconImg control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Image IconImg;
        
        /// <summary>
        /// NameLabel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label NameLabel;
        
        /// <summary>
        /// DescriptionLabel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label DescriptionLabel;
    }
}

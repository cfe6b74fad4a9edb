namespace Daldalio.Adaxes.Web.UI.Common.UserControls {
    
    
    public partial class LoadingControl {
        
        /// <summary>
        /// LoadingImage control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Image LoadingImage;
    }
}

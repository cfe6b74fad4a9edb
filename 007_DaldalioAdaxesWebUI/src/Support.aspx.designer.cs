namespace Daldalio.Adaxes.Web.UI {
    
    
    public partial class Support {
        
        /// <summary>
        /// Master property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        public new global::Daldalio.Adaxes.Web.UI.Common.MasterPages.SimpleMasterPage Master {
            get {
                return ((global::Daldalio.Adaxes.Web.UI.Common.MasterPages.SimpleMasterPage)(base.Master));
            }
        }
    }
}

namespace Daldalio.Adaxes.Web.UI.Common.UserControls {
    
    
    public partial class OperationResultViewer {
        
        /// <summary>
        /// CPanelEx control.
        /// </summary>
        protected global::Daldalio.Adaxes.Web.UI.Common.Controls.CollapsiblePanelExtender CPanelEx;
        
        /// <summary>
        /// MainPanel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel MainPanel;
        
        /// <summary>
        /// HeaderPanel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel HeaderPanel;
        
        /// <summary>
        /// HIcon control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Image HIcon;
        
        /// <summary>
        /// MessageLabel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label MessageLabel;
        
        /// <summary>
        /// HelpInfoPanel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel HelpInfoPanel;
        
        /// <summary>
        /// HelpInfoLabel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label HelpInfoLabel;
        
        /// <summary>
        /// AdditionalInfoPanel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel AdditionalInfoPanel;
        
        /// <summary>
        /// AdditionalInfoLabel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label AdditionalInfoLabel;
        
        /// <summary>
        /// DetailsLink control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HyperLink DetailsLink;
        
        /// <summary>
        /// DetailsPanel control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel DetailsPanel;
        
        /// <summary>
        /// MessagesRepeater control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Repeater MessagesRepeater;
        
        /// <summary>
        /// OperationsRepeater control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Repeater OperationsRepeater;
    }
}

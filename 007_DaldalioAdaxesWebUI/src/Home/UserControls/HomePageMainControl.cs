namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Home.Controls;
    using Daldalio.Adaxes.Web.Home.UserControls;
    using Daldalio.Adaxes.Web.UI.Common.UserControls;
    using Daldalio.Adaxes.Web.UI.Home.Controls;

    /// <summary>
    /// Adaxes Web Admin UI provides home page main user control.
    /// </summary>
    /// <devdoc>
    /// UI provides displaying of home page main user control.
    /// </devdoc>
    public class HomePageMainControl : ViewUserControlBase, IHomePageMainControl
    {
        protected ActionHomePagePanel HomeActionPanel;
        protected DirectoryObjectHomePagePanel ADPanel;
        protected DirectoryObjectHomePagePanel BusinessUnitPanel;

        /// <summary>
        /// Gets ActiveDirectory HomePage panel.
        /// </summary>    
        IHomePagePanel IHomePageMainControl.ActiveDirectoryPanel
        {
            // explicit implementation of interface prevents from a
            // bug when the Readonly Designer var is treated (C#) as unassigned (VB is ok in this case)
            get
            {
                return this.ADPanel;
            }
        }

        /// <summary>
        /// Gets Business Unit HomePage panel.
        /// </summary>
        IHomePagePanel IHomePageMainControl.BusinessUnitPanel
        {
            // explicit implementation of interface prevents from a
            // bug when the Readonly Designer var is treated (C#) as unassigned (VB is ok in this case)
            get
            {
                return this.BusinessUnitPanel;
            }
        }

        /// <summary>
        /// Gets Home Action HomePage panel.
        /// </summary>
        IHomePagePanel IHomePageMainControl.HomeActionPanel
        {
            // explicit implementation of interface prevents from a
            // bug when the Readonly Designer var is treated (C#) as unassigned (VB is ok in this case)
            get
            {
                return this.HomeActionPanel;
            }
        }

        /// <summary>
        /// Create Presenter.
        /// </summary>
        protected override IPresenter CreatePresenter()
        {
            // The home presenter reaches the three panels only through IHomePageMainControl.
            return new HomePageMainControlPresenter(this);
        }
    }
}

/*
 * Hosts the home action view: the presenter created here drives the page through the
 * IHomeActionPage members, which set the navigation panel name and load a main control and insert
 * it into its container. The page counts as enabled according to the Home component setting of the
 * web interface configuration, and it adds its own stylesheet after the base set.
 */
#region Using directives

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Home.Pages;
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;

#endregion Using directives


namespace Daldalio.Adaxes.Web.UI {
    public class HomeAction: ViewPageBase, IHomeActionPage {
        #region Controls

        protected SimpleNavigationPanel NavPanel;
        protected Panel MainCtrlContainer;

        #endregion Controls


        #region Overrides

        protected override bool IsPageComponentEnabled {
            get { return Configuration.WebInterfaceSection.ReadOnlyInstance.HomeComponent.Enabled; }
        }

        protected override void BuildRequiredCssFilesCollection(System.Collections.Generic.ICollection<string> files) {
            if (files == null) {
                throw new ArgumentNullException("files");
            }

            // Base stylesheets are collected first, so Home.css comes after them in the
            // collection.
            base.BuildRequiredCssFilesCollection(files);

            files.Add("Home.css");
        }


        protected override Web.Common.IPresenter CreatePresenter() {
            return new HomeActionPagePresenter(this);
        }

        #endregion Overrides


        #region IHomeActionPage implementation

        public string NavigationPanelName {
            get { return NavPanel.Name; }
            set {
                NavPanel.Name = value;
            }
        }

        public IHomeActionControl LoadMainControl(string controlPath) {
            // Throws InvalidCastException if the control loaded from that path does not implement
            // IHomeActionControl.
            return (IHomeActionControl) LoadControl(controlPath);
        }

        public void AddControl(IHomeActionControl control) {
            if (control == null) {
                throw new ArgumentNullException("control");
            }

            // The cast throws InvalidCastException for an IHomeActionControl that is not also a
            // web Control.
            MainCtrlContainer.Controls.Add((Control) control);
        }

        #endregion IHomeActionPage implementation

        public new Common.MasterPages.Skeleton Master {
            // Narrows Master to the Skeleton master page; a different master would make this cast
            // throw.
            get { return (Common.MasterPages.Skeleton) base.Master; }
        }
    }
}

/*
 * Base for navigation panels that hides directory-browse controls during init when the web
 * interface configuration turns them off.
 */
using System;

using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    public abstract class NavigationPanelBase : UserControlBase
    {
         /// <summary>
         /// Each derived panel decides which of its own controls count as browse controls and how
         /// to hide them.
         /// </summary>
         protected abstract void HideBrowseDirectoryControls();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            ManageActiveDirectorySettingsElement settings = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings;
            
            // The setting is read on every init, so a configuration change takes effect on the
            // next request.
            if(!settings.BrowseActiveDirectorySettings.DisplayBrowseControlsOnNavigationPanel)
            {
                HideBrowseDirectoryControls();
            }
        }
    }
}

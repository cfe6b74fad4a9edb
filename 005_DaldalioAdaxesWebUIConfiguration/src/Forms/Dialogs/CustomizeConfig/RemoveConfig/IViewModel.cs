/*
 * Declares the remove configuration view model. A BindingList of ConfigInfoItem raises change
 * notifications, beside two button enable flags and a read-only collection of configuration names
 * to remove.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.RemoveConfig
{
    internal interface IViewModel : IWinModel
    {
        BindingList<ConfigInfoItem> ConfigInfoItems { get; set; }
        bool RemoveButtonEnabled { get; set; }
        bool OkButtonEnabled { get; set; }
        ReadOnlyCollection<string> ConfigsToRemove { get; set; }
    }
}

/*
 * Declares the DN search dialog's searcher states and view model. The view model holds the start
 * DN with its list and enable flag, the search text and object types, and paired enabled and
 * visible flags for the search, stop, progress, object type and show-containers controls. It also
 * holds the selected DN and two mode flags, and it does not derive from IWinModel.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    /// <summary>
    /// None is 0, the value of an unset field; the other three mark a search that is stopped,
    /// running or being stopped.
    /// </summary>
    internal enum SearcherState
    {
        None,
        Stopped,
        Searching,
        Stopping
    }

    internal interface IViewModel
    {
        SearcherState State { get; set; }

        string StartDNValue { get; set; }

        bool StartDNEnabled { get; set; }


        List<DnItemData> StartDNsList { get; set; }


        bool BrowseEnabled { get; set; }


        string SearchText { get; set; }


        bool SearchTextEnabled { get; set; }


        string[] SearchObjectTypes { get; set; }


        bool SearchButtonEnabled { get; set; }


        bool SearchButtonVisible { get; set; }


        bool StopSearchButtonEnabled { get; set; }


        bool StopSearchButtonVisible { get; set; }


        bool SearchProgressVisible { get; set; }


        bool SearchProgressEnabled { get; set; }


        bool ObjectTypesButtonEnabled { get; set; }


        bool ObjectTypesButtonVisible { get; set; }


        bool ShowContainersChecked { get; set; }


        bool ShowContainersEnabled { get; set; }


        bool ShowContainersVisible { get; set; }


        bool OkButtonEnabled { get; set; }


        string SelectedDn { get; set; }

        bool UseDialog { get; set; }

        bool UseBusinessUnits { get; set; }
    }
}

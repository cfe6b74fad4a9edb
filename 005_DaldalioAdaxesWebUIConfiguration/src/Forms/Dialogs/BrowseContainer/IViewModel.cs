/*
 * Declares a browse-container view model holding only the OK button's enabled flag.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BrowseContainer
{
    interface IViewModel : IWinModel
    {
        bool OkButtonEnabled { get; set; }
    }
}

/*
 * Declares the Members section control view model; its three bool flags match the MemberOf control
 * interface member for member.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Control
{
    internal interface IViewModel : IWinModel
    {
        bool AllowEditing { get; set; }
        bool FilterDisplayed { get; set; }
        bool SpecifyCriteriaEnabled { get; set; }
    }
}

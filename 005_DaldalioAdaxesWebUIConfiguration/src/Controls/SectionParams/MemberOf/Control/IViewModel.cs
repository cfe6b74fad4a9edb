/*
 * Declares the MemberOf section control view model: three get/set bool flags on top of IWinModel.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Control
{
    internal interface IViewModel : IWinModel
    {
        bool AllowEditing { get; set; }
        bool FilterDisplayed { get; set; }
        bool SpecifyCriteriaEnabled { get; set; }
    }
}

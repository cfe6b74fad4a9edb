/*
 * Declares the MemberOf criteria dialog view model on IWinModel. It holds four bools for which
 * pane is shown and enabled, five group scope and type check flags, and an LDAP filter string.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs.CriteriaDialog
{
    internal interface IViewModel : IWinModel
    {
        bool ShowSelected { get; set; }
        bool ShowLdapFilter { get; set; }
        bool SelectedPaneEnabled { get; set; }
        bool FilterPaneEnabled { get; set; }

        bool DomainLocalChecked { get; set; }
        bool GlobalChecked { get; set; }
        bool UniversalChecked { get; set; }
        bool SecurityChecked { get; set; }
        bool DistributionChecked { get; set; }
        string LdapFilter { get; set; }
    }
}

/*
 * Declares the Members criteria dialog view model on IWinModel. It holds pane show and enable
 * flags and object type choices, with users as a WinForms CheckState over separate enabled and
 * disabled flags. It also has an LDAP filter and texts for the two show options.
 */
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members.Dialogs.CriteriaDialog
{
    internal interface IViewModel : IWinModel
    {
        bool ShowSelected { get; set; }
        bool ShowLdapFilter { get; set; }
        bool SelectedPaneEnabled { get; set; }
        bool FilterPaneEnabled { get; set; }

        CheckState UsersCheckState { get; set; }
        bool UsersEnabledChecked { get; set; }
        bool UsersDisabledChecked { get; set; }
        bool GroupsChecked { get; set; }
        bool ContactsChecked { get; set; }
        bool ComputersChecked { get; set; }
        string LdapFilter { get; set; }
        string ShowSelectedText { get; set; }
        string ShowLdapFilterText { get; set; }
    }
}

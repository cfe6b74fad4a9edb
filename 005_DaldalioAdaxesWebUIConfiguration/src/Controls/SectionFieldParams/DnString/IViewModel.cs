/*
 * Declares the DN string field parameter view model on top of IWinModel. It pairs check flags with
 * values for a base container DN, object type choices and an LDAP filter, and adds a
 * DoNotAutoSearch flag. Object types are held both as a string[] and as a single string.
 */
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
    internal interface IViewModel : IWinModel
    {
        bool BaseContainerDNChecked { get; set; }

        string BaseContainerDN { get; set; }


        bool ObjectTypesChecked { get; set; }


        /// <summary>
        /// Users and groups use WinForms CheckState, so each can also be Indeterminate, alongside
        /// the separate bool flags that follow.
        /// </summary>
        CheckState UsersCheckState { get; set; }
    
        bool UsersEnabledChecked { get; set; }

        bool UsersDisabledChecked { get; set; }

        CheckState GroupsCheckState { get; set; }

        bool SecurityChecked { get; set; }

        bool DistributionChecked { get; set; }

        bool ContactsChecked { get; set; }

        bool ComputersChecked { get; set; }

        string[] ObjectTypes { get; set; }


        string ObjectTypesString { get; set; }


        bool ShowAllObjectTypesChecked { get; set; }


        bool LdapFilterChecked { get; set; }
    
        string LdapFilter { get; set; }


        bool DoNotAutoSearch { get; set; }
    }
}

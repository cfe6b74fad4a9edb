/*
 * Holds the on/off switches for the web UI components. One member is an enum that sets how often
 * users are prompted to enroll in password self-service. Most of the members are flags with the
 * MyMenu prefix, one for each menu entry. IAdmWebUIComponentsSettings2 builds on this layout.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Switches for the components of the Web interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("35C470B1-F272-50B4-AFD1-D3F54D817948")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIComponentsSettings
    {
        bool FavoritesEnabled { get; set; }

        bool BasketEnabled { get; set; }

        bool PasswordSelfServiceEnabled { get; set; }

        bool PasswordSelfServiceEnrollInvitationEnabled { get; set; }

        /// <summary>
        /// This is the only member of the interface that is not a bool.
        /// </summary>
        ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM PromptUserToEnrollFrequency { get; set; }

        bool ApprovalsEnabled { get; set; }

        bool ServiceNotificationsEnabled { get; set; }

        /// <summary>
        /// Each My menu entry flag that follows is a separate property from MyMenuEnabled.
        /// </summary>
        bool MyMenuEnabled { get; set; }

        bool MyMenuWebUIEnabled { get; set; }

        bool MyMenuMyAccountEnabled { get; set; }

        bool MyMenuMyApprovalsEnabled { get; set; }

        bool MyMenuMyRequestsEnabled { get; set; }

        bool MyMenuMyManagedObjectsEnabled { get; set; }

        bool MyMenuMyDepartmentEnabled { get; set; }

        bool MyMenuMyTeamEnabled { get; set; }

        /// <summary>
        /// MyMenuPssEnabled comes before its Enroll, Reenroll and Disenroll flags, which are
        /// separate properties.
        /// </summary>
        bool MyMenuPssEnabled { get; set; }

        bool MyMenuPssEnrollEnabled { get; set; }

        bool MyMenuPssReenrollEnabled { get; set; }

        bool MyMenuPssDisenrollEnabled { get; set; }

        bool MyMenuSettingsEnabled { get; set; }

        /// <summary>
        /// This is the last slot of the interface; IAdmWebUIComponentsSettings2 places its members
        /// after it.
        /// </summary>
        bool MyMenuSignOutEnabled { get; set; }
    }
}

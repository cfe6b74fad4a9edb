/*
 * Declares the check that decides whether an account is allowed access. One overload takes a user
 * account with access-control settings, the other a computer account with server-specific
 * settings, and each settings object arrives together with its referenced objects.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using AccountInfo = Daldalio.Adaxes.Web.Core.AccessControl.AccountInfo;
using ComputerAccountInfo = Daldalio.Adaxes.Web.Core.AccessControl.ComputerAccountInfo;

namespace Daldalio.Adaxes.Web.App.AccessControl;

public interface IAccessControlChecker
{
    bool IsAccessAllowed(
        AccountInfo accountInfo, SettingsWithReferencedObjects<AccessControlSettingsDto> accessControl);

    bool IsAccessAllowed(
        ComputerAccountInfo accountInfo, SettingsWithReferencedObjects<AccessControlForServersSettingsDto> accessControl);
}

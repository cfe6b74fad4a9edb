/*
 * Answers whether a condition, named by an id string, holds. It also carries password self-service
 * and target web interface selection settings, both replaceable through setters.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    [ComVisible(true)]
    [Guid("329F7840-96A5-5D7C-93BB-E3F99CBB3F57")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInConditionTest
    {
        IAdmWebUIPasswordSelfServiceSettings PasswordSelfServiceSettings { get; set; }

        IAdmWebUISignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings { get; set; }

        /// <summary>
        /// Returns one bool for each condition id; this interface does not fix which ids are
        /// recognised.
        /// </summary>
        bool IsConditionMet(string conditionIdArg);
    }
}

/*
 * Declares password change settings: a default template string, a read-only flag for the password,
 * and visibility flags for three links: generate, spell out and view password policy.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for changing the password.
    /// </summary>
    [ComVisible(true)]
    [Guid("C2061FE1-C1F0-55AE-9B59-44F2A769D6C6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordSettings
    {
        string DefaultTemplate { get; set; }

        bool IsPasswordReadOnly { get; set; }

        bool IsGenerateLinkVisible { get; set; }

        bool IsSpelloutLinkVisible { get; set; }

        bool IsViewPasswordPolicyLinkVisible { get; set; }
    }
}

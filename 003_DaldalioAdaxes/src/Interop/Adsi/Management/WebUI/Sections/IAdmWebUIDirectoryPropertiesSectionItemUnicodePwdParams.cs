using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Editor options for a password field: which helper links the editor shows.
    /// </summary>
    [ComVisible(true)]
    [Guid("7155DC9A-9F52-5616-BF33-3614C62093FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams
    {
        bool IsGenerateLinkVisible { get; set; }

        bool IsSpelloutLinkVisible { get; set; }

        bool IsViewPasswordPolicyLinkVisible { get; set; }
    }
}

using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
    /// <summary>
    /// Which domains may be chosen for the username (the part after '@') and which is preselected.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmUsernameDomainSelectionOptions
    {
        UsernameDomainSelectionMode Mode { get; set; }

        /// <summary>
        /// The domains offered when Mode selects specific domains.
        /// </summary>
        string[] SpecificDomains { get; set; }

        string DefaultDomain { get; set; }

        string Serialize();
    }
}

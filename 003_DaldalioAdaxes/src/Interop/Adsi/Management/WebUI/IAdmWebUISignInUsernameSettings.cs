/*
 * Shapes how sign-in usernames are handled. It holds an optional default domain, a list of
 * username properties, optional example text and a remember-username switch. The default domain
 * and the example text each have a separate enable flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Username transformation configuration settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("3EBBB5D6-DCB9-5C10-8BB9-AA536317CF61")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInUsernameSettings
    {
        bool DefaultDomainEnabled { get; set; }

        string DefaultDomain { get; set; }

        string[] UsernameProperties { get; set; }

        bool ExampleTextEnabled { get; set; }

        string ExampleText { get; set; }

        bool RememberUsernameEnabled { get; set; }
    }
}

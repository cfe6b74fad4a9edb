/*
 * Declares three versions of a COM factory for self-service password-reset managers, each a dual
 * interface with its own fixed GUID and each inheriting the one before. A manager is created
 * together with an out cookie string; GetManager finds it again by that cookie, and version 3 adds
 * ReleaseManager for the same cookie. Version 2 adds creation with a default domain and a list of
 * username properties.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [ComVisible( true )]
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    [Guid( "6BAA816D-DBB3-4DEC-9C54-DD5FF75593C0" )]
    public interface IAdmSelfPasswordResetManagerFactory
    {
        IAdmSelfPasswordResetManager CreateManager( string userNameArg, string uiHostnameArg, out string cookieArg );

        IAdmSelfPasswordResetManager GetManager( string cookieArg );
    }

    [ComVisible( true )]
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    [Guid( "AAE3CD5D-52F4-4A52-9CD5-A9E01D590144" )]
    public interface IAdmSelfPasswordResetManagerFactory2 : IAdmSelfPasswordResetManagerFactory
    {
        IAdmSelfPasswordResetManager    CreateManagerEx (
            string      userNameArg,
            string      defaultDomainArg,
            string[]    usernamePropertiesArg,
            string      uiHostnameArg,
            out string  cookieArg
        );

        void PingIAdmSelfPasswordResetManagerFactory2();
    }
    
    [ComVisible( true )]
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    [Guid( "DC4B8A2A-4BB5-4BE1-B92B-75CED5851055" )]
    public interface IAdmSelfPasswordResetManagerFactory3 : IAdmSelfPasswordResetManagerFactory2
    {
        void    ReleaseManager( string cookieArg );

        void PingIAdmSelfPasswordResetManagerFactory3();
    }
}

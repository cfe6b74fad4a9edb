using System;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Directory
{
	public static class AdmObjectFactory
	{
		static IAdmNamespace adaxesNamespace;

		public static IAdmNamespace AdaxesNamespace
		{
			get {
				if( adaxesNamespace == null )
				{
					try {
						// Opened once and cached in a static field; the check-then-assign has no
						// lock, so two first requests may each open it and the last one wins.
						adaxesNamespace = (IAdmNamespace)UnsafeNativeMethods.AdsOpenObject( "Adaxes:", null, null, 0 );
					}
					catch( COMException ex )
					{
						// Only this error code on a 64-bit process is turned into a fatal error;
						// any other COMException is swallowed and the property returns null, so
						// callers must cope with null.
						if( ex.ErrorCode == unchecked((int)0x80005000) && IntPtr.Size == 8 )
						{
							// This error on x64 may mean that Adaxes ADSI provider can't be loaded by Internet Information Services.
							// That typically happens when .NET framework is configured to use x86.
							// IIS 6 is known to cache the status of the module DLL load, so the error may occur even after we
							// fixed the problem with framework configuration.
							// As a worka round, restart the Internet Information Services.
							string message = Strings.ErrorAdsiProviderUnavailable;
							FatalErrorException ex2 = new FatalErrorException( message );
							ex2.DescriptionHtml = Strings.ErrorAdsiProviderUnavailableDescription;
							throw ex2;
						}
					}
				}
				return adaxesNamespace;
			}
		}

		public static T GetObject<T>( AdsPath path, NetworkCredential credential, ADS_AUTHENTICATION_ENUM flags )
		{
			IADsOpenDSObject provider;
			bool releaseProvider = false;

			// The namespace name is compared case-sensitively, so only "Adaxes" reuses the cached
			// namespace; any other spelling goes through a fresh provider lookup.
			if( path.Namespace == "Adaxes" )
			{
				provider = (IADsOpenDSObject)AdaxesNamespace;
			}
			else
			{
				provider = (IADsOpenDSObject)UnsafeNativeMethods.AdsGetObject( path.Namespace + ":" );
				// Only a provider obtained here is released; the cached namespace is shared and
				// must never be released.
				releaseProvider = true;
			}

			try
			{
				if( credential == null )
				{
					// Null user name and password make the provider use the caller's current
					// security context.
					return (T)provider.OpenDSObject( path.ToString(), null, null, (int)flags );
				}
				else
				{
					// extract user principal name from NetworkCredential object
					// because Adaxes ADSI provider doesn't support NetLogon style
					// credentials (i.e. DOMAIN\User) yet
					string userPrincipalName = NetworkCredentialHelper.ExtractUserPrincipalName( credential );
					return (T)provider.OpenDSObject( path.ToString(), userPrincipalName, credential.Password, (int)flags );
				}
			}
			finally
			{
				if( releaseProvider )
				{
					Marshal.ReleaseComObject( provider );
				}
			}
		}

		public static T GetObject<T>( string path, NetworkCredential credential, ADS_AUTHENTICATION_ENUM flags )
		{
			if( path == null )
			{
				throw new ArgumentNullException( "path" );
			}
			return GetObject<T>( new AdsPath( path ), credential, flags );
		}
	}
}

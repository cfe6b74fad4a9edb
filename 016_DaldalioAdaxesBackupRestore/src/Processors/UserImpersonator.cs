/*
 * Logs a user on interactively with the given credential, optionally loads that user's profile,
 * and impersonates the resulting token until the object is disposed. Dispose reverts impersonation
 * first, then unloads the profile and closes the token. A failure midway through construction
 * releases whatever was already acquired before rethrowing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;

using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BackupRestore.Interop;
using Daldalio.Adaxes.Interop;
using UnsafeNativeMethods = Daldalio.Adaxes.BackupRestore.Interop.UnsafeNativeMethods;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
	internal class UserImpersonator : IDisposable
	{
		/// <summary>
		/// Both handles stay zero until the native calls fill them; a nonzero token tells Dispose
		/// there is something to release.
		/// </summary>
		private IntPtr tokenHandle, userProfileHandle;
		private WindowsImpersonationContext impersonationContext;

		internal UserImpersonator(NetworkCredential credential, bool loadUserProfile)
		{
			if (credential == null)
				throw new ArgumentNullException("credential");

			try
			{
				// Create impersonation token
				int resultCode = UnsafeNativeMethods.LogonUser(
					NetworkCredentialHelper.ExtractUserName(credential), null, credential.Password,
					LOGON32_LOGON.LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT,
					ref this.tokenHandle);

				// LogonUser reports failure by returning zero; the Win32 error is turned into an
				// HRESULT and thrown as a COM exception.
				if (resultCode == 0)
				{
					int win32Error = Marshal.GetLastWin32Error();
					throw new ComExceptionBuilder(ComHresult.FromWin32(win32Error)).CreateException();
				}


				if (loadUserProfile)
				{
					UnsafeNativeMethods.ProfileInfo profileInfo = new UnsafeNativeMethods.ProfileInfo();

					profileInfo.dwFlags = (uint)UnsafeNativeMethods.ProfileInfoFlags.PI_NOUI;
					profileInfo.lpUserName = credential.UserName;
					// The struct must carry its own marshaled size for LoadUserProfile to accept
					// it.
					profileInfo.dwSize = Marshal.SizeOf(profileInfo);

					// Load user profile
					if (!UnsafeNativeMethods.LoadUserProfile(this.tokenHandle, ref profileInfo))
					{
						int win32Error = Marshal.GetLastWin32Error();
						throw new ComExceptionBuilder(ComHresult.FromWin32(win32Error)).CreateException();
					}

					userProfileHandle = profileInfo.hProfile;
				}

				// Set impersonation
				this.impersonationContext = WindowsIdentity.Impersonate(this.tokenHandle);
			}
			catch (Exception)
			{
				// The caller never receives a failed instance, so the handles it opened would leak
				// without this cleanup.
				Dispose(true);
				throw;
			}
		}

		~UserImpersonator()
		{
			// With disposing false, only the native handles are released, not the managed
			// impersonation context.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing && this.impersonationContext != null)
			{
				this.impersonationContext.Dispose();
				this.impersonationContext = null;
			}

			if (tokenHandle != IntPtr.Zero)
			{
				// The profile is unloaded while the token is still open, because UnloadUserProfile
				// needs it.
				if (userProfileHandle != IntPtr.Zero)
				{
					UnsafeNativeMethods.UnloadUserProfile(tokenHandle, userProfileHandle);
				}
				UnsafeNativeMethods.CloseHandle(tokenHandle);
				tokenHandle = IntPtr.Zero;
			}
		}
	}
}

/*
 * Runs a delegate under the Windows identity of given credentials. The static Instance is a
 * DefaultImpersonator. It logs on through the native LogonUser call, optionally loads the user's
 * profile and runs the callback inside WindowsIdentity.RunImpersonated. It then unloads the
 * profile and releases the token. Failures in those steps surface as ImpersonationException, while
 * exceptions thrown by the callback are carried out by a private wrapper and rethrown unchanged.
 * The shorter overloads and EnsureCanImpersonate all funnel into the two abstract methods with
 * loadProfile false.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils
{
    public abstract class Impersonator 
    {
        /// <summary>
        /// Created once at type initialization; DefaultImpersonator has no fields, so one instance
        /// serves every caller.
        /// </summary>
        static readonly Impersonator instance = new DefaultImpersonator();
        
        public static Impersonator Instance => instance;

        public abstract void RunImpersonated(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider, bool loadProfile, Action callback);

        public abstract T RunImpersonated<T>(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider, bool loadProfile, Func<T> callback);

        /// <summary>
        ///  Checks if impersonation by the specified credentials is possible.
        /// </summary>
        /// <param name="credential">user credentials to impersonate with</param>
        /// <param name="logonType">logon type</param>
        /// <param name="logonProvider">logon provider</param>
        public void EnsureCanImpersonate(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider)
        {
            // An empty callback means only logon and impersonation are exercised: success returns
            // normally, and a logon failure throws ImpersonationException.
            RunImpersonated(credential, logonType, logonProvider, () => { });
        }
        
        /// <summary>
        ///  Runs anonymous delegate "callback" in the security context of the user represented by the
        ///  specified account credentials (user name and password or a token).
        /// </summary>
        /// <param name="credential">user credentials to impersonate with</param>
        /// <param name="logonType">logon type; allows to run processes with different security permissions</param>
        /// <param name="logonProvider">logon authentication provider</param>
        /// <param name="callback">data to be run under the specified account context</param>
        /// <exception cref="ArgumentNullException">callback or credential is null</exception>
        /// <exception cref="ImpersonationException">something went wrong providing a user account context</exception>
        public void RunImpersonated(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider, Action callback)
        {
            // Passes loadProfile false, so this overload never loads the user's profile.
            RunImpersonated(credential, logonType, logonProvider, false, callback);
        }

        public T RunImpersonated<T>(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider, Func<T> callback)
        {
            return RunImpersonated<T>(credential, logonType, logonProvider, false, callback);
        }

        class DefaultImpersonator : Impersonator
        {
            public override void RunImpersonated(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider, bool loadProfile, Action callback)
            {
                try
                {
                    // The using block disposes the token only after the finally below has unloaded
                    // the profile, because unloading needs the token handle.
                    using (SafeAccessTokenHandle accessTokenHandle = LogonUser(credential, logonType, logonProvider))
                    {
                        IntPtr hProfile = IntPtr.Zero;
                        try
                        {
                            if (loadProfile)
                            {
                                hProfile = LoadProfile(accessTokenHandle, credential); 
                            }

                            // Callback exceptions are wrapped so the outer catch can tell them
                            // apart from logon, profile or impersonation errors, which must become
                            // ImpersonationException.
                            WindowsIdentity.RunImpersonated(accessTokenHandle, () =>
                            {
                                try
                                {
                                    callback();
                                }
                                catch (Exception e)
                                {
                                    throw new CallbackExecutionException(e);
                                }
                            });
                        }
                        finally
                        {
                            // hProfile stays zero when loadProfile is false or LoadProfile threw,
                            // so a profile is unloaded only if one was actually loaded.
                            if (hProfile != IntPtr.Zero)
                            {
                                UnsafeNativeMethods.UnloadUserProfile(accessTokenHandle.DangerousGetHandle(), hProfile);
                            }
                        }
                    }
                }
                catch (CallbackExecutionException e)
                {
                    // Will pass original exception up the call stack.
                    throw e.InnerException;
                }
                catch (Exception e)
                {
                    // The new exception keeps the failure's message and its InnerException, not
                    // the failure object itself, so the failure's own type is not attached.
                    throw new ImpersonationException(e.Message, e.InnerException);
                }
            }

            /// <summary>
            /// Follows the same sequence as the void overload, with the callback's result returned
            /// through WindowsIdentity.RunImpersonated.
            /// </summary>
            public override T RunImpersonated<T>(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider, bool loadProfile, Func<T> callback)
            {
                try
                {
                    using (SafeAccessTokenHandle accessTokenHandle = LogonUser(credential, logonType, logonProvider))
                    {
                        IntPtr hProfile = IntPtr.Zero;
                        try
                        {
                            if (loadProfile)
                            {
                                hProfile = LoadProfile(accessTokenHandle, credential);
                            }

                            return WindowsIdentity.RunImpersonated(accessTokenHandle, () =>
                            {
                                try
                                {
                                    return callback();
                                }
                                catch (Exception e)
                                {
                                    throw new CallbackExecutionException(e);
                                }
                            });
                        }
                        finally
                        {
                            if (hProfile != IntPtr.Zero)
                            {
                                UnsafeNativeMethods.UnloadUserProfile(accessTokenHandle.DangerousGetHandle(), hProfile);
                            }
                        }
                    }
                }
                catch (CallbackExecutionException e)
                {
                    // Will pass original exception up the call stack.
                    throw e.InnerException;
                }
                catch (Exception e)
                {
                    throw new ImpersonationException(e.Message, e.InnerException);
                }
            }

            static SafeAccessTokenHandle LogonUser(NetworkCredential credential, LOGON32_LOGON logonType, LOGON32_PROVIDER logonProvider)
            {
                IntPtr accessToken = IntPtr.Zero;
                string username, domain;
                if (credential.UserName.IndexOf('\\') >= 0)
                {
                    PrincipalCracker principalCracker = new PrincipalCracker(credential.UserName);
                    username = principalCracker.Username;
                    domain = principalCracker.Domain;
                }
                else
                {
                    username = credential.UserName;
                    domain = credential.Domain;
                }

                // A zero result means failure; the last Win32 error is turned into an
                // HRESULT-based exception, which the caller rewraps as ImpersonationException.
                int logonUserResult = UnsafeNativeMethods.LogonUser(username, domain, credential.Password,
                                                                    logonType, logonProvider,
                                                                    ref accessToken);
                if (logonUserResult == 0)
                {
                    throw new Adsi.ComExceptionBuilder(ComHresult.FromWin32(Marshal.GetLastWin32Error())).CreateException();
                }

                // Wrapping the raw token hands ownership to SafeAccessTokenHandle, which closes it
                // when disposed.
                return new SafeAccessTokenHandle(accessToken);
            }

            /// <summary>
            /// Returns the profile handle that must later go to UnloadUserProfile with the same
            /// token.
            /// </summary>
            static IntPtr LoadProfile(SafeAccessTokenHandle accessTokenHandle, NetworkCredential credential)
            {
                UnsafeNativeMethods.ProfileInfo profileInfo = new UnsafeNativeMethods.ProfileInfo();
                profileInfo.dwFlags = 1; // PI_NOUI;
                profileInfo.lpUserName = NetworkCredentialHelper.ExtractUserName(credential);
                // dwSize is set after the other fields and must hold the marshaled structure size
                // for the native call.
                profileInfo.dwSize = Marshal.SizeOf(profileInfo);

                // On failure, the last Win32 error becomes an exception and no profile handle is
                // returned.
                if (!UnsafeNativeMethods.LoadUserProfile(accessTokenHandle.DangerousGetHandle(), ref profileInfo))
                {
                    throw new Adsi.ComExceptionBuilder(ComHresult.FromWin32(Marshal.GetLastWin32Error())).CreateException();
                }
                return profileInfo.hProfile;
            }

            /// <summary>
            /// Private marker type used only to carry callback exceptions past the outer catch; its
            /// message copies the inner exception's message.
            /// </summary>
            [Serializable]
            class CallbackExecutionException : Exception
            {
                public CallbackExecutionException(Exception innerException)
                    : base(innerException.Message, innerException)
                {
                }
            }         
        }
    }    
}

/*
 * Wraps two functions of the native PPEClt.dll: one checks a proposed password and returns why it
 * was rejected, and the other returns the password policy text for a user. A single instance is
 * built at type initialization from the passwordSettings configuration section. When that section
 * or its element is missing, the error is logged and support stays off, so both calls return an
 * empty string. Each call splits the user name into name and domain and passes the configured
 * port, timeout and retries along with the current culture. It turns any failure, including a
 * non-zero return code, into a logged error and an empty string.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Daldalio.Adaxes.Utils {
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Configuration;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Resources;

    internal class AnixisPpeApi {
        /// <summary>
        /// Native entry points. Output strings go into a StringBuilder allocated by the caller, and
        /// its capacity is passed as the buffer size.
        /// </summary>
        private static class UnsafeNativeMethods {
            [DllImport("PPEClt.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern UInt32 GetPPERejectionMessage(
                [MarshalAs(UnmanagedType.LPWStr)] String username,
                [MarshalAs(UnmanagedType.LPWStr)] String domain,
                [MarshalAs(UnmanagedType.LPWStr)] String oldPassword,
                [MarshalAs(UnmanagedType.LPWStr)] String newPassword,
                [MarshalAs(UnmanagedType.LPWStr)] String dictionaryFile,
                Int16 languageID,
                UInt16 port,
                Int32 timeout,
                UInt16 retries,
                [MarshalAs(UnmanagedType.Bool)] out Boolean passwordRejected,
                [Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder rejectionMessage,
                UIntPtr rejectionMessageBufferSize
            );

            [DllImport("PPEClt.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern UInt32 GetPPEPolicyMessage(
                [MarshalAs(UnmanagedType.LPWStr)] String username,
                [MarshalAs(UnmanagedType.LPWStr)] String domain,
                Int16 languageID,
                UInt16 port,
                Int32 timeout,
                UInt16 retries,
                [Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder policyMessage,
                IntPtr policyMessageBufferSize
            );
        }

        /// <summary>
        /// Capacity in characters of the StringBuilder handed to the native calls, also passed to
        /// them as the buffer size.
        /// </summary>
        private const Int32 defaultMessageBufferSize = 2048;

        /// <summary>
        /// Created eagerly, so the configuration is read once when the type is initialized and
        /// later configuration changes are not seen.
        /// </summary>
        private static AnixisPpeApi instance = new AnixisPpeApi();

        /// <summary>
        /// Set after the first missing-DLL warning so that later DllNotFoundExceptions are not
        /// logged again.
        /// </summary>
        private Boolean dllNotFoundExceptionReported;
        private Boolean enableSupport;
        /// <summary>
        /// These defaults are overwritten whenever the configuration element exists. Otherwise
        /// support is disabled and they are never used.
        /// </summary>
        private UInt16 port = 1333;
        private Int32 timeout = 1 * 1000; // 1 sec.
        private UInt16 retries = 2;
        private String dictionaryFile = String.Empty;

        private AnixisPpeApi() {
            this.enableSupport = false;

            PasswordSettingsSection settingsSection = PasswordSettingsSection.Instance;
            if (settingsSection == null) {
                var ex = new Daldalio.Adaxes.Configuration.ConfigurationSectionMissingException("daldalio.adaxes/passwordSettings");
                Logger.Log(MessageType.Error, ex);
                return;
            }

            var ppeSettings = settingsSection.AnixisPpeSettings;
            if (ppeSettings == null) {
                var ex = new ConfigurationElementMissingException("anixis.ppe");
                Logger.Log(MessageType.Error, ex);
                return;
            }

            this.enableSupport = ppeSettings.EnableSupport;
            // The Int32 settings are narrowed to UInt16 to match the native signature.
            this.port = (UInt16)ppeSettings.Port;
            this.timeout = ppeSettings.Timeout;
            this.retries = (UInt16)ppeSettings.Retries;
            this.dictionaryFile = ppeSettings.DictionaryFile;
        }

        public static AnixisPpeApi GetInstance() {
            return instance;
        }

        /// <summary>
        /// Returns the rejection text when the check rejects newPassword. It returns an empty
        /// string when support is off, when the password is accepted and when the call fails, so an
        /// empty result alone doesn't show that the check ran.
        /// </summary>
        public String GetPPERejectionMessage(String username, String oldPassword, String newPassword) {
            if (!this.enableSupport) {
                return String.Empty;
            }

            String usernameOnly;
            String domain;
            // If the name can't be parsed, the whole string is sent as the user name with an empty
            // domain.
            try {
                var principalCracker = new PrincipalCracker(username);
                usernameOnly = principalCracker.Username;
                domain = principalCracker.Domain;
            } catch (Exception) {
                usernameOnly = username;
                domain = String.Empty;
            }

            try {
                Boolean passwordRejected;
                var rejectionMsgBuilder = new StringBuilder(AnixisPpeApi.defaultMessageBufferSize);
                UInt32 errorCode = UnsafeNativeMethods.GetPPERejectionMessage(usernameOnly, domain, oldPassword,
                    newPassword, this.dictionaryFile, (Int16)CultureInfo.CurrentCulture.LCID, this.port, this.timeout,
                    this.retries, out passwordRejected, rejectionMsgBuilder, (UIntPtr)AnixisPpeApi.defaultMessageBufferSize);
                // A non-zero return code is raised as a COM exception only to reach the catch
                // below, which logs it and returns an empty string.
                if (errorCode != 0) {
                    var builder = new ComExceptionBuilder(ComHresult.FromWin32((Int32)errorCode), null);
                    throw builder.CreateException();
                }
                // The buffer text is used only when the native call flags the password as
                // rejected.
                if (!passwordRejected) {
                    return String.Empty;
                }
                return rejectionMsgBuilder.ToString();
            } catch (Exception ex) {
                this.HandleAnixisApiCallException(ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Same flow as the rejection check. A null or empty username sends an empty name and an
        /// empty domain.
        /// </summary>
        public String GetPPEPolicyMessage(String username) {
            if (!this.enableSupport) {
                return String.Empty;
            }

            String usernameOnly = String.Empty;
            String domain = String.Empty;
            if (!String.IsNullOrEmpty(username)) {
                try {
                    var principalCracker = new PrincipalCracker(username);
                    usernameOnly = principalCracker.Username;
                    domain = principalCracker.Domain;
                } catch (Exception) {
                    usernameOnly = username;
                    domain = String.Empty;
                }
            }

            try {
                var policyMessageBuilder = new StringBuilder(AnixisPpeApi.defaultMessageBufferSize);
                UInt32 errorCode = UnsafeNativeMethods.GetPPEPolicyMessage(usernameOnly, domain,
                    (Int16)CultureInfo.CurrentCulture.LCID, this.port, this.timeout, this.retries,
                    policyMessageBuilder, (IntPtr)AnixisPpeApi.defaultMessageBufferSize);
                if (errorCode != 0) {
                    var builder = new ComExceptionBuilder(ComHresult.FromWin32((Int32)errorCode), null);
                    throw builder.CreateException();
                }
                return policyMessageBuilder.ToString();
            } catch (Exception ex) {
                this.HandleAnixisApiCallException(ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Logs a failed native call. The first DllNotFoundException becomes a warning with its own
        /// message, and later ones are dropped. Every other exception is logged as an error with
        /// the general message, wrapped in BackgroundThreadException.
        /// </summary>
        private void HandleAnixisApiCallException(Exception e) {
            Boolean isException = true;
            MessageType messageType = MessageType.Error;
            var message = Strings.ErrorAnixisPpeApi;

            if (e is DllNotFoundException) {
                if (this.dllNotFoundExceptionReported) {
                    isException = false;
                } else {
                    this.dllNotFoundExceptionReported = true;
                    messageType = MessageType.Warning;
                    message = Strings.ErrorAnixisPpeApiDllNotFound;
                }
            }

            if (isException) {
                Logger.Log(messageType, new BackgroundThreadException(message, e));
            }

        }

    }
}

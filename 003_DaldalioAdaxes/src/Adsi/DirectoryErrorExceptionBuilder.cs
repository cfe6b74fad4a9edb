/*
 * Turns a DirectoryException from System.DirectoryServices.Protocols into the data for an
 * ADSI-style COM exception: an HRESULT, an optional additional error code and a server name. The
 * constructors read the LDAP result code, or the hex code at the start of the server's error
 * message, and set HResult from a Win32 code found in a lazily built LDAP-to-Win32 table. When the
 * base class asks for the message, GetErrorMessage picks the code to describe and, if the global
 * Settings ask for it, formats it into a server-specific resource template. Settings are static
 * and shared by every instance, and the default leaves the server out.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System;
    using System.DirectoryServices.Protocols;
    using System.Globalization;
    using Resources;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Utils;
    using Utils;

    /// <summary>
    /// Builds Adsi exception copied from a COM+ exception. In contrast to
    /// COM+ exceptions the builds exceptions have custom error messages.
    /// </summary>
    public class DirectoryErrorExceptionBuilder : ComExceptionBuilder
    {
        #region Fields
        /// <summary>
        /// GetErrorMessage compares this with ComHresult.GetFacility to decide whether HResult
        /// wraps a Win32 code whose message can be looked up.
        /// </summary>
        private const int FACILITY_WIN32 = 7;
        /// <summary>
        /// LDAP result code used when the exception is neither a DirectoryOperationException with a
        /// response nor an LdapException; the table maps it to ERROR_GEN_FAILURE.
        /// </summary>
        private const int LDAP_OTHER = 80;

        /// <summary>
        /// The Win32 codes below select message templates in GetErrorMessage. ERROR_GEN_FAILURE is
        /// also the fallback for LDAP codes missing from the table.
        /// </summary>
        private const int ERROR_GEN_FAILURE = 31;
        private const int ERROR_CONNECTION_REFUSED = 1225;
        private const int ERROR_PASSWORD_RESTRICTION = 1325;
        private const int ERROR_TIMEOUT = 1460;
        private const int ERROR_DS_BUSY = 8206;
        private const int ERROR_DS_UNAVAILABLE = 8207;
        private const int ERROR_DS_AUTH_METHOD_NOT_SUPPORTED = 8231;
        private const int ERROR_DS_STRONG_AUTH_REQUIRED = 8232;
        private const int ERROR_DS_REFERRAL = 8235;
        private const int ERROR_DS_UNAVAILABLE_CRIT_EXTENSION = 8236;
        private const int ERROR_DS_CONSTRAINT_VIOLATION = 8239;
        private const int ERROR_DS_NO_SUCH_OBJECT = 8240;
        private const int ERROR_DS_ALIAS_DEREF_PROBLEM = 8244;
        private const int ERROR_DS_UNWILLING_TO_PERFORM = 8245;
        private const int ERROR_DS_NAMING_VIOLATION = 8247;
        private const int ERROR_DS_SERVER_DOWN = 8250;
        private const int ERROR_DS_LOCAL_ERROR = 8251;
        private const int ERROR_DS_ENCODING_ERROR = 8252;
        private const int ERROR_DS_DECODING_ERROR = 8253;
        private const int ERROR_DS_NO_RESULTS_RETURNED = 8257;
        private const int ERROR_DS_CONTROL_NOT_FOUND = 8258;
        private const int ERROR_DS_OBJ_STRING_NAME_EXISTS = 8305;

        /// <summary>
        /// Guards the one-time creation of the LDAP-to-Win32 table, which all instances share.
        /// </summary>
        private static readonly object syncRoot = new object();
        
        // Global settings for the class
        private static volatile IDirectoryErrorExceptionBuilderSettings settings =
            new DefaultDirectoryErrorExceptionBuilderSettings();

        /// <summary>
        /// Server named in messages. The connection constructor leaves it null when it cannot read
        /// a server from the connection.
        /// </summary>
        private readonly string server;

        /// <summary>
        /// Additional error code.
        /// </summary>
        private int additionalErrorCode;
        #endregion

        /// <summary>
        /// Built on first use through LdapCode2WinError and never replaced afterwards.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, int> ldapCode2WinError;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryErrorExceptionBuilder"/> class.
        /// </summary>
        /// <param name="directoryException">A directory exception.</param>
        /// <param name="server">The server name.</param>
        public DirectoryErrorExceptionBuilder(
            DirectoryException directoryException,
            string server)
            : base(0, directoryException)
        {
            if (directoryException == null)
            {
                throw new ArgumentNullException(nameof(directoryException));
            }

            // This overload requires a server, unlike the connection overload, which may leave it
            // null.
            ExceptionHelper.ThrowIfNullOrEmpty(server, nameof(server));

            // The base call passes 0 as the code. This step sets HResult from the exception and
            // fills additionalErrorCode.
            ParseDirectoryException(directoryException);

            this.server = server;
        }

        public DirectoryErrorExceptionBuilder(
            DirectoryException directoryException,
            LdapConnection connection)
            : base(0, directoryException)
        {
            if (directoryException == null)
            {
                throw new ArgumentNullException(nameof(directoryException));
            }

            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            ParseDirectoryException(directoryException);

            // Only the first server of an LdapDirectoryIdentifier is kept. With any other
            // identifier or an empty server list, server stays null, which matters only when
            // Settings include the server in messages.
            if (connection.Directory is LdapDirectoryIdentifier dirIdentifier && dirIdentifier.Servers.Length > 0)
            {
                server = dirIdentifier.Servers[0];
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Additional error code.
        /// </summary>
        public int AdditionalErrorCode
        {
            get { return additionalErrorCode; }
        }

        public string Server => server;
        #endregion

        #region Global settings
        /// <summary>
        /// Settings of the <see cref="DirectoryErrorExceptionBuilder"/> class.
        /// </summary>
        internal static IDirectoryErrorExceptionBuilderSettings Settings
        {
            get
            {
                return settings;
            }

            set
            {
                IDirectoryErrorExceptionBuilderSettings newSettings = value;

                // A null value restores the default settings, so Settings never returns null.
                if (value == null)
                {
                    newSettings = new DefaultDirectoryErrorExceptionBuilderSettings();
                }

                settings = newSettings;
            }
        }
        #endregion

        private static System.Collections.Generic.Dictionary<int, int> LdapCode2WinError
        {
            get
            {
                // Double-checked creation: the unlocked check skips the lock once the table
                // exists, and the locked check keeps two threads from both building it.
                if (ldapCode2WinError == null)
                {
                    lock (syncRoot)
                    {
                        if (ldapCode2WinError == null)
                        {
                            ldapCode2WinError = CreateLdapCode2WinErrorMap();
                        }
                    }
                }

                return ldapCode2WinError;
            }
        }

        #region Protected overrides
        /// <summary>
        /// Forms the error message for the exception.
        /// </summary>
        /// <returns>The error message.</returns>
        protected override string GetErrorMessage()
        {
            // A nonzero additional code from the server's error message wins over HResult, even
            // when HResult came from the LDAP table and not from that code.
            if (additionalErrorCode != 0)
            {
                return GetErrorMessage(additionalErrorCode, server);
            }

            // Otherwise the Win32 code inside a Win32-facility HRESULT is described. Other
            // HRESULTs fall back to the base message.
            if (ComHresult.GetFacility(HResult) == FACILITY_WIN32)
            {
                return GetErrorMessage(ComHresult.GetErrorCode(HResult), server);
            }

            return base.GetErrorMessage();
        }
        #endregion
        
        /// <summary>
        /// Reads the hexadecimal number before the first colon of the response's error message.
        /// With the sample below, "0000216A" parses to 0x216A, which is 8554. It returns 0 when
        /// there is no exception, no response, no message, no colon, or a prefix that is not hex,
        /// so 0 means no additional code throughout the class.
        /// </summary>
        internal static int GetAdditionalErrorCode(DirectoryOperationException e)
        {
            if (e == null || e.Response?.ErrorMessage == null)
            {
                return 0;
            }

            // Helpful links that explain this message structure:
            // https://docs.microsoft.com/en-us/archive/blogs/adam/beyond-ldap_err_other-0x80071392-the-object-exists
            // https://sambaxp.org/fileadmin/user_upload/sambaxp2018-Talk-Garware.pdf (page 12 describes the message)

            // Sample Samba error message:
            // 0000216A: name error: 022A: No success: No error condition

            // Parse the error code
            string errorMessage = e.Response.ErrorMessage;

            int colonIndex = errorMessage.IndexOf(':');
            if (colonIndex < 0)
            {
                return 0;
            }

            // The whole prefix must parse as hex. For a message such as "error: text", the prefix
            // fails at 'r' and the result is 0.
            if (!int.TryParse(
                errorMessage.Substring(0, colonIndex), 
                NumberStyles.HexNumber, 
                CultureInfo.InvariantCulture, 
                out int additionalErrorCode))
            {
                return 0;
            }
            
            return additionalErrorCode;
        }
        
        /// <summary>
        /// Chooses the LDAP result code by exception type: the response's ResultCode for a
        /// DirectoryOperationException that carries a response, ErrorCode for an LdapException, and
        /// LDAP_OTHER for anything else, including an operation exception without a response.
        /// </summary>
        private void ParseDirectoryException(DirectoryException e)
        {
            int ldapErrorCode;

            if (e is DirectoryOperationException doe && doe.Response != null)
            {
                ldapErrorCode = (int)doe.Response.ResultCode;

                // Stored for GetErrorMessage and AdditionalErrorCode, whatever its value.
                additionalErrorCode = GetAdditionalErrorCode(doe);

                // Only additional code 5 becomes the HRESULT directly. Any other additional code
                // changes the message but not HResult.
                if (additionalErrorCode == 5)
                {
                    HResult = ComHresult.FromWin32(additionalErrorCode);
                }
            }
            else if (e is LdapException ldape)
            {
                ldapErrorCode = ldape.ErrorCode;
            }
            else
            {
                ldapErrorCode = LDAP_OTHER;
            }

            // A nonzero HResult here, such as one set from additional code 5, is kept, and the
            // LDAP table is skipped.
            if (HResult != 0)
            {
                // HRESULT was already set from an additional error message
                return;
            }

            // Given an LDAP error code, get the equivalent Win32 error code
            if (!LdapCode2WinError.TryGetValue(ldapErrorCode, out int winError))
            {
                // Codes missing from the table become ERROR_GEN_FAILURE, which leads to the
                // unknown-error message.
                winError = ERROR_GEN_FAILURE;
            }

            // Example: LDAP code 51 maps to 8206, ERROR_DS_BUSY. HResult is built from 8206, and
            // if its facility reads as FACILITY_WIN32 and server messages are on, GetErrorMessage
            // picks ServerBusyTemplate.
            HResult = ComHresult.FromWin32(winError);
        }

        /// <summary>
        /// Returns the ErrorMessage for the Win32 error.
        /// </summary>
        /// <param name="winError">The Win32 error.</param>
        /// <param name="server">The server name.</param>
        /// <returns></returns>
        private static string GetErrorMessage(int winError, string server)
        {
            // The flag comes from the shared static Settings, so a change to Settings affects
            // messages built by every instance afterwards.
            if (Settings.IncludeServerInErrorMessage)
            {
                // Each listed code has its own template, which takes only the server name.
                switch (winError)
                {
                    case ERROR_CONNECTION_REFUSED:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ConnectionErrorTemplate, server);

                    case ERROR_TIMEOUT:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.TimeoutTemplate, server);

                    case ERROR_DS_BUSY:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ServerBusyTemplate, server);

                    case ERROR_DS_UNAVAILABLE:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ServerUnavailableTemplate, server);

                    case ERROR_DS_AUTH_METHOD_NOT_SUPPORTED:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.AuthMethodNotSupportedTemplate, server);

                    case ERROR_DS_STRONG_AUTH_REQUIRED:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ServerRequireMoreSecureTemplate, server);

                    case ERROR_DS_REFERRAL:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ReferralTemplate, server);

                    case ERROR_DS_UNAVAILABLE_CRIT_EXTENSION:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.CritExtentionNotSupportedTemplate, server);
                        
                    case ERROR_DS_CONSTRAINT_VIOLATION:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ConstraintViolationTemplate, server);

                    case ERROR_DS_NO_SUCH_OBJECT:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.NoSuchObjectTemplate, server);
                        
                    case ERROR_DS_ALIAS_DEREF_PROBLEM:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.AliasDerefProblemTemplate, server);

                    case ERROR_DS_UNWILLING_TO_PERFORM:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ServerUnwillingToPerformTemplate, server);

                    case ERROR_DS_NAMING_VIOLATION:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.NamingViolationTemplate, server);

                    case ERROR_DS_SERVER_DOWN:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ServerIsDownTemplate, server);

                    case ERROR_DS_LOCAL_ERROR:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.LocalErrorTemplate, server);

                    case ERROR_DS_ENCODING_ERROR:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.EncodingErrorTemplate, server);

                    case ERROR_DS_DECODING_ERROR:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.DecodingErrorTemplate, server);

                    case ERROR_DS_NO_RESULTS_RETURNED:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.NoResultTemplate, server);

                    case ERROR_DS_CONTROL_NOT_FOUND:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ControlNotSupportedTemplate, server);

                    case ERROR_DS_OBJ_STRING_NAME_EXISTS:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ObjectExistTemplate, server);

                    case ERROR_GEN_FAILURE:
                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.UnknownErrorOccurredTemplate, server);

                    // Unlisted codes get a general text wrapped in ServerErrorTemplate, which
                    // takes the text and then the server name.
                    default:
                        string errorMessage;

                        // ERROR_PASSWORD_RESTRICTION has no template of its own, so its resource
                        // text is wrapped like any other unlisted code.
                        if (winError == ERROR_PASSWORD_RESTRICTION)
                        {
                            errorMessage = Resources.DirectoryErrors.PasswordRestriction;
                        }
                        else
                        {
                            // The one-argument GetErrorMessage overload supplies the text for the
                            // HRESULT built from the Win32 code.
                            errorMessage = GetErrorMessage(ComHresult.FromWin32(winError));
                        }

                        // The text passes through EnsureAccuracy before it is placed in the
                        // template.
                        errorMessage = FormattedMessageUtils.EnsureAccuracy(errorMessage);

                        return ExceptionHelper.FormatMessage(Resources.DirectoryErrors.ServerErrorTemplate, errorMessage, server);
                }
            }

            // Without server messages, ERROR_GEN_FAILURE and ERROR_PASSWORD_RESTRICTION use this
            // class's resource texts, and every other code uses the one-argument overload's text.
            if (winError == ERROR_GEN_FAILURE)
            {
                return DirectoryErrors.UnknownErrorOccurred;
            }

            if (winError == ERROR_PASSWORD_RESTRICTION)
            {
                return DirectoryErrors.PasswordRestriction;
            }

            return GetErrorMessage(ComHresult.FromWin32(winError));
        }

        /// <summary>
        /// Keys are LDAP result codes and values are Win32 codes. ParseDirectoryException looks up
        /// one key per exception and falls back to ERROR_GEN_FAILURE for missing keys. Several keys
        /// can share a value: 9 and 95 both map to 234.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, int> CreateLdapCode2WinErrorMap()
        {
            return new System.Collections.Generic.Dictionary<int, int>
            {
                { 50, 5 },
                { 90, 8 },
                { 80, 31 },
                { 9, 234 },
                { 95, 234 },
                { 88, 1223 },
                { 91, 1225 },
                { 49, 1326 },
                { 85, 1460 },
                { 68, 5010 },
                { 16, 8202 },
                { 21, 8203 },
                { 17, 8204 },
                { 20, 8205 },
                { 51, 8206 },
                { 52, 8207 },
                { 65, 8212 },
                { 66, 8213 },
                { 67, 8214 },
                { 69, 8215 },
                { 1, 8224 },
                { 2, 8225 },
                { 3, 8226 },
                { 4, 8227 },
                { 11, 8228 },
                { 5, 8229 },
                { 6, 8230 },
                { 7, 8231 },
                { 8, 8232 },
                { 48, 8233 },
                { 86, 8234 },
                { 10, 8235 },
                { 12, 8236 },
                { 13, 8237 },
                { 18, 8238 },
                { 19, 8239 },
                { 32, 8240 },
                { 33, 8241 },
                { 34, 8242 },
                { 35, 8243 },
                { 36, 8244 },
                { 53, 8245 },
                { 54, 8246 },
                { 64, 8247 },
                { 70, 8248 },
                { 71, 8249 },
                { 81, 8250 },
                { 82, 8251 },
                { 83, 8252 },
                { 84, 8253 },
                { 87, 8254 },
                { 89, 8255 },
                { 92, 8256 },
                { 94, 8257 },
                { 93, 8258 },
                { 96, 8259 },
                { 97, 8260 }
            };
        }

        /// <summary>
        /// Used whenever Settings is unset or set to null.
        /// </summary>
        private class DefaultDirectoryErrorExceptionBuilderSettings : IDirectoryErrorExceptionBuilderSettings
        {
            public bool IncludeServerInErrorMessage
            {
                // By default, server names are left out of messages.
                get { return false; }
            }
        }
    }
}

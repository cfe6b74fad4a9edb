/*
 * Reads and writes a user's terminal services settings that are packed into one encoded string.
 * The constructor decodes a string or a UTF-8 byte array into a name-to-text dictionary. In that
 * dictionary, text fields hold plain text, time limits hold decimal minute counts, and flag
 * entries hold strings of hex digits. The properties read and edit the dictionary, and
 * EncodeToBytes packs it back as a header, an entry count and one length-prefixed record per
 * entry. Each flag property addresses one hex digit of the CtxCfgFlags1 or CtxShadow text and
 * tests or flips one bit in it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    using Daldalio.Adaxes.Adsi;

    /// <summary>
    /// Implements access and manipulation logic for terminal services settings data.
    /// </summary>
    internal class TerminalServicesSettings
    {
        #region FIELDS

        private const String ctxCfgPresent = "CtxCfgPresent";
        private const String ctxCfgFlags1 = "CtxCfgFlags1";
        private const String ctxShadow = "CtxShadow";
        private const String ctxWorkDirectory = "CtxWorkDirectory";
        private const String ctxNWLogonServer = "CtxNWLogonServer";
        private const String ctxWFHomeDir = "CtxWFHomeDir";
        private const String ctxWFHomeDirDrive = "CtxWFHomeDirDrive";
        private const String ctxWFProfilePath = "CtxWFProfilePath";
        private const String ctxInitialProgram = "CtxInitialProgram";
        private const String ctxCallbackNumber = "CtxCallbackNumber";
        private const String ctxMaxConnectionTime = "CtxMaxConnectionTime";
        private const String ctxMaxDisconnectionTime = "CtxMaxDisconnectionTime";
        private const String ctxMaxIdleTime = "CtxMaxIdleTime";

        /// <summary>
        /// Entries whose names match this list, ignoring case, are stored as plain text and travel
        /// as hex digits ended by a "00" pair.
        /// </summary>
        private static readonly String[] stringParameters = new[] { ctxWorkDirectory, ctxNWLogonServer, ctxWFHomeDir, ctxWFHomeDirDrive,
			ctxWFProfilePath, ctxInitialProgram, ctxCallbackNumber };

        /// <summary>
        /// Entries whose names match this list, ignoring case, are stored as decimal minutes and
        /// travel as four little-endian bytes of milliseconds.
        /// </summary>
        private static readonly String[] timeParameters = new[] { ctxMaxConnectionTime, ctxMaxDisconnectionTime, ctxMaxIdleTime };

        /// <summary>
        /// Turned into UTF-16 text by HexToString and written ahead of the entry count;
        /// IsUserParametersString matches against the same text.
        /// </summary>
        private const string header = "430074007800430066006700500072006500730065006E007400200020002000200020002000200020002000200020002000200020002000200020002000200020002000200020002000200020002000200020002000200020002000200020005000";
        private const String ctxCfgPresentValue = "551e0bb0";
        private const String ctxCfgFlags1Value = "00f02090";
        private const String ctxShadowValue = "01000000";
        /// <summary>
        /// Each index below counts hex digits in the CtxCfgFlags1 text, not bytes, so every "byte"
        /// read or written is one nibble from 0 to 15.
        /// </summary>
        private const int defaultPrinterFlagByteIndex = 2;
        private const byte setDefaultPrinterFlagValue = 2;
        private const int connectClientPrintersFlagByteIndex = 2;
        private const byte setConnectClientPrintersnFlagValue = 4;
        private const int connectClientDrivesFlagByteIndex = 2;
        private const byte setConnectClientDrivesFlagValue = 8;
        private const int reconnectionFlagByteIndex = 5;
        private const byte setReconnectionFlagValue = 2;
        private const int brokenConnectionFlagByteIndex = 5;
        private const byte setBrokenConnectionFlagValue = 4;
        private const int allowLoginFlagByteIndex = 5;
        private const int startInitialProgramFlagByteIndex = 6;
        private const int setStartInitialProgramFlagValue = 0xFE;
        private const int remoteControlByteIndex = 1;
        private const int enableValue = 1;
        private const int disableValue = 0;
        private const int msecPerMinute = 60000;
        /// <summary>
        /// The largest value the setters accept: 71580 × 60000 = 4,294,800,000 ms, which still fits
        /// in the uint that EncodeTime writes as four bytes.
        /// </summary>
        private const int maxTimeValueInMinutes = 71580;
        private const int minTimeValueInMinutes = 0;
        /// <summary>
        /// Used as the drive whenever the home directory is a UNC path and no drive letter is
        /// stored.
        /// </summary>
        private const String defaultHomeDrive = "Z:";

        /// <summary>
        /// Holds the decoded entries. Some reads test this field directly so that they do not
        /// trigger the default seeding done by Parameters.
        /// </summary>
        private Dictionary<string, string> parameters;
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Constructs TS settings storage for a new user.
        /// </summary>
        public TerminalServicesSettings() : this(null) { }

        /// <summary>
        /// Constructs TS settings data object using the specified data.
        /// </summary>
        /// <param name="encodedData">Encoded data which is required to be used for constructing the TS data object</param>
        public TerminalServicesSettings(object encodedData)
        {
            // A string is used as it is, a byte array is read as UTF-8, and any other type or null
            // leaves the store empty.
            string parameterString = null;
            if (encodedData != null)
            {
                parameterString = encodedData as string;
                if (parameterString == null)
                {
                    byte[] bytes = encodedData as byte[];
                    if (bytes != null)
                    {
                        parameterString = Encoding.UTF8.GetString(bytes);
                    }
                }
            }
            this.parameters = new Dictionary<string, string>();
            // DecodeParameters clears the dictionary first, so it starts from the given data only.
            this.DecodeParameters(parameterString);
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets the user's roaming profile path.
        /// </summary>
        public String ProfilePath
        {
            get
            {
                string value;

                // TryGetValue leaves the value null when the entry is absent, so the getter
                // returns null rather than throwing.
                this.Parameters.TryGetValue(ctxWFProfilePath, out value);

                return value;
            }
            set
            {
                // Null is rejected, but an empty string is stored as it is.
                if (value == null)
                {
                    throw new ArgumentException(AdsiStrings.ErrorValueDoesNotFallWithinTheExpectedRange);
                }
                if (this.Parameters.ContainsKey(ctxWFProfilePath))
                {
                    this.Parameters[ctxWFProfilePath] = value;
                }
                else
                {
                    this.Parameters.Add(ctxWFProfilePath, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the user's Terminal Services home directory.
        /// </summary>
        public String HomeDirectory
        {
            get
            {
                string value;

                this.Parameters.TryGetValue(ctxWFHomeDir, out value);

                return value;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException(AdsiStrings.ErrorValueDoesNotFallWithinTheExpectedRange);
                }
                if (this.Parameters.ContainsKey(ctxWFHomeDir))
                {
                    this.Parameters[ctxWFHomeDir] = value;
                }
                else
                {
                    this.Parameters.Add(ctxWFHomeDir, value);
                }
                // A UNC home path such as "\\server\share" keeps any stored drive letter and adds
                // "Z:" only if none exists; a local path blanks the drive entry.
                if (value.StartsWith(@"\\", StringComparison.Ordinal))
                {
                    if (!this.Parameters.ContainsKey(ctxWFHomeDirDrive))
                    {
                        this.Parameters.Add(ctxWFHomeDirDrive, defaultHomeDrive);
                    }
                }
                else
                {
                    if (this.Parameters.ContainsKey(ctxWFHomeDirDrive))
                    {
                        this.Parameters[ctxWFHomeDirDrive] = String.Empty;
                    }
                    else
                    {
                        this.Parameters.Add(ctxWFHomeDirDrive, String.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets letter of the drive for Terminal Services home directory setting. 
        /// The letter is specified without the colon (for example, "z").
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public String HomeDrive
        {
            get
            {
                string value;

                this.Parameters.TryGetValue(ctxWFHomeDirDrive, out value);
                // An empty or missing drive with a UNC home path reads back as "Z:", matching what
                // the HomeDirectory setter would have stored.
                if (string.IsNullOrEmpty(value))
                {
                    string home;
                    this.Parameters.TryGetValue(ctxWFHomeDir, out home);
                    if (!string.IsNullOrEmpty(home) && home.StartsWith(@"\\", StringComparison.Ordinal))
                    {
                        return defaultHomeDrive;
                    }
                }
                return value;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException(AdsiStrings.ErrorValueDoesNotFallWithinTheExpectedRange);
                }
                // Empty strings and values containing '%' skip the drive-letter check. Any other
                // value must pass HomeDirectoryArgumentValidator or the setter throws a COM
                // exception.
                if (value.Length != 0 && value.IndexOf('%') < 0 && !HomeDirectoryArgumentValidator.IsDriveLetterFormCorrect(value))
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                // An empty value is stored as "Z:", so the drive entry never becomes empty through
                // this setter.
                string val = value.Length != 0 ? value : defaultHomeDrive;
                if (this.Parameters.ContainsKey(ctxWFHomeDirDrive))
                {
                    this.Parameters[ctxWFHomeDirDrive] = val;
                }
                else
                {
                    this.Parameters.Add(ctxWFHomeDirDrive, val);
                }
            }
        }

        /// <summary>
        /// Gets or sets the access permission for Terminal Services.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 AllowLogon
        {
            get
            {
                // Reads the field rather than Parameters so that a missing flags entry reports the
                // enabled state without seeding defaults.
                if (!this.parameters.ContainsKey(ctxCfgFlags1))
                {
                    return enableValue;
                }
                byte val = this.GetCtxCfgFlags1PropertyByte(allowLoginFlagByteIndex);
                // Bit 0 of nibble 5 is inverted: clear means logon is allowed (returns 1), and set
                // means it is denied (returns 0).
                if ((val & enableValue) != enableValue)
                {
                    return enableValue;
                }
                else
                {
                    return disableValue;
                }
            }
            set
            {
                if (value < disableValue || value > enableValue)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                byte val = this.GetCtxCfgFlags1PropertyByte(allowLoginFlagByteIndex);
                if (value != disableValue)
                {
                    // Allowing logon clears bit 0 by AND with 0xFE; for example, nibble 0x3
                    // becomes 0x2.
                    val &= setStartInitialProgramFlagValue;
                }
                else
                {
                    int orVal = unchecked((int)0xFFFFFF01);
                    // The unchecked byte cast of 0xFFFFFF01 is 0x01, so denying logon sets bit 0
                    // and leaves the other three bits of the nibble alone.
                    val |= unchecked((byte)orVal);
                }
                this.SetCtxCfgFlags1PropertyByte(allowLoginFlagByteIndex, val);
            }
        }

        /// <summary>
        /// Gets or sets the remote control level for user's Terminal Services sessions.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 EnableRemoteControl
        {
            get
            {
                // Reads the field so that an absent CtxShadow entry reports the input-notify level
                // without seeding defaults.
                if (!this.parameters.ContainsKey(ctxShadow))
                {
                    return (Int32)ADS_TSREMOTE_CONTROL_ENUM.ADS_TSREMOTE_CONTROL_ENABLE_INPUT_NOTIFY;
                }
                string val = this.Parameters[ctxShadow];
                // The level is the single character at index 1 of the CtxShadow text, parsed as a
                // decimal digit; with the default "01000000" that gives 1.
                return Int32.Parse(val.Substring(remoteControlByteIndex, enableValue),
                    CultureInfo.InvariantCulture);
            }
            set
            {
                if (value < (Int32)ADS_TSREMOTE_CONTROL_ENUM.ADS_TSREMOTE_CONTROL_DISABLE
                 || value > (Int32)ADS_TSREMOTE_CONTROL_ENUM.ADS_TSREMOTE_CONTROL_ENABLE_NO_INPUT_NO_NOTIFY)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                // Creates the entry from the default text before editing, so the character at
                // index 1 always exists.
                if (!this.Parameters.ContainsKey(ctxShadow))
                {
                    this.Parameters.Add(ctxShadow, ctxShadowValue);
                }
                string val = this.Parameters[ctxShadow];
                // Replaces exactly one character at index 1 with the level written as one hex
                // digit, leaving the rest of the CtxShadow text unchanged.
                val = val.Remove(remoteControlByteIndex, enableValue);
                val = val.Insert(remoteControlByteIndex, value.ToString("x1", CultureInfo.InvariantCulture));
                Parameters[ctxShadow] = val;
            }
        }

        /// <summary>
        /// Gets or sets the max disconnection time (in minutes) for user's Terminal Services sessions.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 MaxDisconnectionTime
        {
            get
            {
                // Returns 0 when the entry is absent; otherwise it parses the decimal minutes
                // stored by the setter or by decoding.
                return this.GetTimePropertyValue(ctxMaxDisconnectionTime);
            }
            set
            {
                // Accepts 0 to 71580 minutes inclusive, the range EncodeTime can pack into four
                // bytes of milliseconds.
                if (value < minTimeValueInMinutes || value > maxTimeValueInMinutes)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetTimePropertyValue(ctxMaxDisconnectionTime, value);
            }
        }

        /// <summary>
        /// Gets or sets the max connection time (in minutes) for user's Terminal Services sessions.
        /// </summary>
        public Int32 MaxConnectionTime
        {
            get
            {
                return this.GetTimePropertyValue(ctxMaxConnectionTime);
            }
            set
            {
                if (value < minTimeValueInMinutes || value > maxTimeValueInMinutes)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetTimePropertyValue(ctxMaxConnectionTime, value);
            }
        }

        /// <summary>
        /// Gets or sets the max idle time (in minutes) for user's Terminal Services sessions.
        /// </summary>
        public Int32 MaxIdleTime
        {
            get
            {
                return this.GetTimePropertyValue(ctxMaxIdleTime);
            }
            set
            {
                if (value < minTimeValueInMinutes || value > maxTimeValueInMinutes)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetTimePropertyValue(ctxMaxIdleTime, value);
            }
        }

        /// <summary>
        /// Gets or sets the reconnection action for user's Terminal Services sessions.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 ReconnectionAction
        {
            get
            {
                // Returns 1 when bit 2 of nibble 5 of CtxCfgFlags1 is set, and 0 otherwise; a
                // missing flags entry reads as nibble 0 and so gives 0.
                return this.GetCtxCfgFlags1PropertyFlagImpl(reconnectionFlagByteIndex, setReconnectionFlagValue);
            }
            set
            {
                if (value < disableValue || value > enableValue)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                // Sets or clears bit 2 of nibble 5, creating the flags entry from the default text
                // if it is missing.
                this.SetCtxCfgFlags1PropertyFlagImpl(value, reconnectionFlagByteIndex, setReconnectionFlagValue);
            }
        }

        /// <summary>
        /// Gets or sets the disconnected session action for user's Terminal Services sessions.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 BrokenConnectionAction
        {
            get
            {
                // Uses bit 4 of the same nibble 5 that ReconnectionAction and AllowLogon share, so
                // the three settings are independent bits of one hex digit.
                return this.GetCtxCfgFlags1PropertyFlagImpl(brokenConnectionFlagByteIndex, setBrokenConnectionFlagValue);
            }
            set
            {
                if (value < disableValue || value > enableValue)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetCtxCfgFlags1PropertyFlagImpl(value, brokenConnectionFlagByteIndex, setBrokenConnectionFlagValue);
            }
        }

        /// <summary>
        /// Gets or sets the connect client drives at logon policy to user's Terminal Services sessions.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 ConnectClientDrivesAtLogon
        {
            get
            {
                // Unlike the reconnection flags, a missing flags entry here reports enabled rather
                // than the 0 that GetCtxCfgFlags1PropertyByte would give.
                if (!this.parameters.ContainsKey(ctxCfgFlags1))
                {
                    return enableValue;
                }
                // Bit 8 of nibble 2. In the default "00f02090" that nibble is 'f', so a fresh
                // store reports 1.
                return this.GetCtxCfgFlags1PropertyFlagImpl(connectClientDrivesFlagByteIndex,
                    setConnectClientDrivesFlagValue);
            }
            set
            {
                if (value < disableValue || value > enableValue)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetCtxCfgFlags1PropertyFlagImpl(value, connectClientDrivesFlagByteIndex, setConnectClientDrivesFlagValue);
            }
        }

        /// <summary>
        /// Gets or sets the connect client printers at logon policy to user's Terminal Services sessions.
        /// </summary>
        public Int32 ConnectClientPrintersAtLogon
        {
            get
            {
                if (!this.parameters.ContainsKey(ctxCfgFlags1))
                {
                    return enableValue;
                }
                // Bit 4 of nibble 2, shared with the drive and default-printer bits.
                return this.GetCtxCfgFlags1PropertyFlagImpl(connectClientPrintersFlagByteIndex,
                    setConnectClientPrintersnFlagValue);
            }
            set
            {
                if (value < disableValue || value > enableValue)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetCtxCfgFlags1PropertyFlagImpl(value, connectClientPrintersFlagByteIndex,
                    setConnectClientPrintersnFlagValue);
            }
        }

        /// <summary>
        /// Gets or sets the default to the client's main printer policy for user's Terminal Services sessions.
        /// </summary>
        /// <remarks>Exception must be thrown if the value doesn't fit the grammar.</remarks>
        public Int32 DefaultToMainPrinter
        {
            get
            {
                if (!this.parameters.ContainsKey(ctxCfgFlags1))
                {
                    return enableValue;
                }
                // Bit 2 of nibble 2; with the default nibble 'f' all three client-mapping bits
                // read as enabled.
                return this.GetCtxCfgFlags1PropertyFlagImpl(defaultPrinterFlagByteIndex,
                    setDefaultPrinterFlagValue);
            }
            set
            {
                if (value < disableValue || value > enableValue)
                {
                    throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
                this.SetCtxCfgFlags1PropertyFlagImpl(value, defaultPrinterFlagByteIndex, setDefaultPrinterFlagValue);
            }
        }

        /// <summary>
        /// Gets or sets the working folder for an initial Terminal Services program.
        /// </summary>
        public String WorkDirectory
        {
            get
            {
                string value;

                this.Parameters.TryGetValue(ctxWorkDirectory, out value);

                return value;
            }
            set
            {
                // Clearing removes the entry instead of storing an empty string. The start-program
                // bit is cleared only if no initial program is set either.
                if (String.IsNullOrEmpty(value))
                {
                    if (this.Parameters.ContainsKey(ctxWorkDirectory))
                    {
                        this.Parameters.Remove(ctxWorkDirectory);
                    }
                    if (String.IsNullOrEmpty(this.InitialProgram))
                    {
                        this.SetStartInitialProgram(false);
                    }
                }
                else
                {
                    if (this.Parameters.ContainsKey(ctxWorkDirectory))
                    {
                        this.Parameters[ctxWorkDirectory] = value;
                    }
                    else
                    {
                        this.Parameters.Add(ctxWorkDirectory, value);
                    }
                    // Any non-empty working folder marks the initial program as enabled, even if
                    // InitialProgram itself is empty.
                    this.SetStartInitialProgram(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets an initial Terminal Services program.
        /// </summary>
        public String InitialProgram
        {
            get
            {
                string value;

                this.Parameters.TryGetValue(ctxInitialProgram, out value);

                return value;
            }
            set
            {
                // Mirrors WorkDirectory: the start-program bit stays enabled while either the
                // program or the working folder is non-empty.
                if (String.IsNullOrEmpty(value))
                {
                    if (this.Parameters.ContainsKey(ctxInitialProgram))
                    {
                        this.Parameters.Remove(ctxInitialProgram);
                    }
                    if (String.IsNullOrEmpty(this.WorkDirectory))
                    {
                        this.SetStartInitialProgram(false);
                    }
                }
                else
                {
                    if (this.Parameters.ContainsKey(ctxInitialProgram))
                    {
                        this.Parameters[ctxInitialProgram] = value;
                    }
                    else
                    {
                        this.Parameters.Add(ctxInitialProgram, value);
                    }
                    this.SetStartInitialProgram(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets pairs of "CfgParam/FlagByte" values representing Terminal Services settings.
        /// Handle of this property state must be taken care of when implementing new methods.
        /// </summary>
        private IDictionary<string, string> Parameters
        {
            // Every access through this property on an empty dictionary adds three default
            // entries, so reading a setting can add entries that EncodeToBytes will then write.
            get
            {
                if (parameters.Count == 0)
                {
                    parameters.Add(ctxCfgPresent, ctxCfgPresentValue);
                    parameters.Add(ctxCfgFlags1, ctxCfgFlags1Value);
                    parameters.Add(ctxShadow, ctxShadowValue);
                }
                return parameters;
            }
        }

        #endregion

        #region INTERFACE

        /// <summary>
        /// Encodes terminal services data to the array of bytes for writing to the storage.
        /// </summary>
        public byte[] EncodeToBytes()
        {
            // The output is built as UTF-16 text whose code units carry the record bytes, then
            // converted to UTF-8 at the end.
            StringBuilder sb = new StringBuilder();
            // Prepend the header
            sb.Append(HexToString(header));
            // Append the number of the settings entries
            sb.Append((Char)this.Parameters.Count);

            String val;
            bool isString;
            foreach (String paramName in this.Parameters.Keys)
            {
                // Reset for each entry, because MungeParameter computes the value length
                // differently for text entries.
                isString = false;
                if (StringArrayContainsValue(stringParameters, paramName))
                {
                    // A text value becomes the ASCII bytes of its lowercase hex digits plus two
                    // '0' bytes, read back as UTF-16. For example, "ab" becomes "616200", which is
                    // 6 bytes or 3 characters.
                    byte[] decoded = Encoding.Default.GetBytes(this.Parameters[paramName]);
                    String decodedString = Transform.ToHexString(decoded);
                    byte[] encodedArray = Encoding.Default.GetBytes(decodedString.ToLowerInvariant());
                    byte[] result = new byte[encodedArray.Length + 2];
                    encodedArray.CopyTo(result, 0);
                    Byte digit0 = Convert.ToByte('0');
                    result[result.Length - 2] = digit0;
                    result[result.Length - 1] = digit0;
                    String encodedString = Encoding.Unicode.GetString(result);
                    val = encodedString;
                    isString = true;
                }
                else if (StringArrayContainsValue(timeParameters, paramName))
                {
                    // Time entries are turned from decimal minutes into 8 hex digits of
                    // little-endian milliseconds; MungeParameter then packs those digits into
                    // bytes.
                    val = EncodeTime(this.Parameters[paramName]);
                }
                else
                {
                    // Flag entries such as "00f02090" are passed as text and packed into bytes by
                    // MungeParameter.
                    val = this.Parameters[paramName];
                }
                sb.Append(MungeParameter(paramName, val, isString));
            }
            // Finally convert the string to bytes.
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Analyzes the string to judge whether the given string is userParameters such as "430074007800".
        /// </summary>
        /// <param name="str">The string to be judged.</param>
        /// <returns>true if the prefix of the string is userParameters, otherwise false.</returns>
        public static bool IsUserParametersString(string str)
        {
            if (str == null)
            {
                return false;
            }
            // Matches on the decoded header text as a prefix; the entry count and records that
            // follow are not checked.
            return str.StartsWith(HexToString(header), StringComparison.Ordinal);
        }

        #endregion

        #region INTERNAL

        private void DecodeParameters(String encodedString)
        {
            // Clearing first lets this method be called on a store that already holds entries.
            parameters.Clear();
            if (String.IsNullOrEmpty(encodedString))
            {
                return;
            }

            // Skip the heading string (we know that its length is 48 characters),
            // and extract the last two bytes to determine the count of parameters
            if (encodedString.Length <= 48)
            {
                Debug.Fail("The string needs to be longer.");
                return;
            }
            // The entry count is a single UTF-16 character written by EncodeToBytes; its two
            // little-endian bytes give values from 0 to 65535.
            String parameterCountString = encodedString.Substring(49, 1);
            byte[] parameterLengthBytes = Encoding.Unicode.GetBytes(parameterCountString);
            int parametersCount = parameterLengthBytes[0] + (parameterLengthBytes[1] << 8);

            // Get the parameters data
            String encodedParameters = encodedString.Substring(50);
            // Records are parsed as raw bytes, taken from the UTF-16 form of the text after the
            // count character.
            byte[] paramData = Encoding.Unicode.GetBytes(encodedParameters);
            int i = 0; // Bytes array iterator
            int processedParameters = 0;
            while (i <= paramData.Length)
            {
                // Paranoidal check - is there enough data left for the simplest parameter: the temporary one?
                if ((i + 6) >= paramData.Length)
                {
                    break;
                }

                ++processedParameters;
                // Stops after the declared number of records, even if more bytes remain.
                if (processedParameters > parametersCount)
                {
                    Debug.Fail("The parameter string is over the expected limit.");
                    break;
                }

                // Both lengths are little-endian 16-bit byte counts, matching the characters
                // MungeParameter writes for them.
                int parameterNameLength = paramData[i++] + (paramData[i++] << 8);
                int parameterValueLength = paramData[i++] + (paramData[i++] << 8);
                i += 2; // skipping type and reserved bytes
                // Names are UTF-16 text, so a name length of 26 bytes yields 13 characters.
                String paramName = Encoding.Unicode.GetString(paramData, i, parameterNameLength);
                i += parameterNameLength;
                String paramValue = Encoding.Unicode.GetString(paramData, i, parameterValueLength);
                i += parameterValueLength;
                if (StringArrayContainsValue(stringParameters, paramName))
                {
                    // The value's bytes are ASCII hex digit pairs ended by "00"; they are turned
                    // into bytes and read with the system default code page.
                    List<byte> codes = DecodeStringToBytes(paramValue, true);
                    String strParamVal = Encoding.Default.GetString(codes.ToArray());
                    this.parameters.Add(paramName, strParamVal);
                }
                else if (StringArrayContainsValue(timeParameters, paramName))
                {
                    // Time values have no terminator. Their 4 bytes are re-read as 8 hex digits
                    // and turned into whole minutes.
                    List<byte> codes = DecodeStringToBytes(paramValue, false);
                    String strParamVal = Transform.ToHexString(codes.ToArray());
                    int intParamVal = DecodeTime(strParamVal);
                    this.parameters.Add(paramName, intParamVal.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    // Each byte of the value's UTF-16 form becomes one character. This recovers
                    // the ASCII flag text, for example "00f02090", that MungeParameter packed two
                    // characters per code unit.
                    byte[] codStrengthBytes = Encoding.Unicode.GetBytes(paramValue);
                    StringBuilder builder = new StringBuilder();
                    int bytesIndex;
                    for (bytesIndex = 0; bytesIndex < codStrengthBytes.Length; bytesIndex++)
                    {
                        builder.Append(Convert.ToChar(codStrengthBytes[bytesIndex]));
                    }
                    String cod = builder.ToString();
                    this.parameters.Add(paramName, cod);
                }
            }
        }

        private static String EncodeTime(String minutes)
        {
            // Minutes are stored as a decimal string by SetTimePropertyValue or DecodeParameters,
            // so a non-numeric entry makes int.Parse throw.
            int timeValue = int.Parse(minutes, CultureInfo.InvariantCulture);
            // Above 35791 minutes the int product exceeds Int32.MaxValue. In the default unchecked
            // context it wraps, and the uint cast keeps the same 32 bits.
            uint msTime = (uint)(timeValue * msecPerMinute);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                // Writes the lowest byte first. For example, 30 minutes is 1,800,000 ms
                // (0x001B7740), which gives "40771b00".
                byte b = (byte)(msTime >> 8 * i);
                builder.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }

        private static int DecodeTime(String hexTimeString)
        {
            string remainedString = hexTimeString;
            uint val = 0;
            for (int i = 0; i < 4; i++)
            {
                // Reads the bytes lowest first, so "40771b00" gives 0x40 + (0x77 << 8) + (0x1B <<
                // 16) = 1,800,000, which is 30 minutes.
                uint b = uint.Parse(remainedString.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                remainedString = remainedString.Remove(0, 2);
                val += b << 8 * i;
            }
            // Integer division drops any part of a minute that the stored milliseconds contain.
            return (int)(val / msecPerMinute);
        }

        private static List<byte> DecodeStringToBytes(String value, bool handleEndString)
        {
            // Each UTF-16 code unit of the value carries two ASCII hex digits, one per byte, so
            // the bytes are read in pairs.
            byte[] chars = Encoding.Unicode.GetBytes(value);
            List<byte> codes = new List<byte>();
            Byte digit0 = Convert.ToByte('0');
            for (int i = 0; i < chars.Length; i = i + 2)
            {
                // With handleEndString, a pair of '0' digits ends the value; this matches the
                // terminator EncodeToBytes appends to text entries.
                if (handleEndString && chars[i] == digit0 && chars[i + 1] == digit0)
                {
                    break;
                }
                char firstChar = Convert.ToChar(chars[i]);
                char secondChar = Convert.ToChar(chars[i + 1]);
                String toDecode = String.Concat(firstChar, secondChar);
                // An odd byte that is not a hex digit makes byte.Parse throw a FormatException.
                byte b = byte.Parse(toDecode, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                codes.Add(b);
            }
            return codes;
        }

        /// <summary>
        /// Converts a string of hex digits to the string provided with account of the endian order in the RegistryEditor.
        /// </summary>
        /// <param name="hexString">The string of hexadecimal bytes</param>
        private static String HexToString(String hexString)
        {
            // Each pair of hex digits becomes one byte, and each pair of bytes forms one
            // little-endian UTF-16 character.
            byte[] bytesFromHex = Transform.FromHexString(hexString);
            string returnedString = Encoding.Unicode.GetString(bytesFromHex);

            return returnedString;
        }

        /// <summary>
        /// Implements a"Tree encoding" logic.
        /// </summary>
        /// <returns>The ANSI string containing encoded parameter</returns>
        private static String MungeParameter(String paramName, String paramValue, bool isString)
        {
            StringBuilder builder = new StringBuilder();
            // The first two bytes are the length of PropName
            char propNameLength = (char)(paramName.Length * 2);
            // The name length is written as its UTF-16 byte count in one character, so a
            // 13-character name is written as 26.
            builder.Append(propNameLength);
            // The second two bytes are the length of PropValue
            if (isString)
            {
                // Text values are already packed two bytes per character, so their byte count is
                // twice the character count.
                char propValueLength = (char)(paramValue.Length * 2);
                builder.Append(propValueLength);
            }
            else
            {
                // Other values are ASCII hex text that is packed two characters per code unit
                // below, so the character count equals the packed byte count.
                builder.Append((char)paramValue.Length);
            }
            // Next byte is Type (irrelevant).
            builder.Append('\x0001');
            // Next byte is RESERVED and always 0.
            // Next sequence is the PropName.
            builder.Append(paramName);
            // Next sequence is the PropValue. Double byte encoded so that we have space to sneak in a $ character as the 50th byte of the stream.
            if (isString)
            {
                builder.Append(paramValue);
            }
            else
            {
                byte[] paramBytes = Encoding.Default.GetBytes(paramValue);
                // Packs the ASCII value two characters per UTF-16 code unit; for example,
                // "00f02090" becomes 8 bytes or 4 characters.
                builder.Append(HexToString(Transform.ToHexString(paramBytes)));
            }
            return builder.ToString();
        }

        private byte GetCtxCfgFlags1PropertyByte(int index)
        {
            // A missing flags entry reads as 0, so every bit tested through it reports cleared
            // unless the caller checks the entry first.
            if (!this.parameters.ContainsKey(ctxCfgFlags1))
            {
                return 0;
            }
            String val = this.Parameters[ctxCfgFlags1];
            // Reads one hex digit at the given index, giving a nibble from 0 to 15.
            String valueByte = val.Substring(index, 1);
            return byte.Parse(valueByte, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private Int32 GetCtxCfgFlags1PropertyFlagImpl(int byteIndex, byte setFlagValue)
        {
            byte val = this.GetCtxCfgFlags1PropertyByte(byteIndex);
            // The result is 1 only if every bit of the mask is set; masks here are single bits, so
            // the result reflects one bit.
            if ((val & setFlagValue) != setFlagValue)
            {
                return disableValue;
            }
            return enableValue;
        }

        private Int32 GetTimePropertyValue(string propertyName)
        {
            if (!this.Parameters.ContainsKey(propertyName))
            {
                return 0;
            }
            String val = this.Parameters[propertyName];
            return int.Parse(val, CultureInfo.InvariantCulture);
        }

        private void SetCtxCfgFlags1PropertyByte(int index, byte value)
        {
            // Creates the flags entry from the default text before editing, so the index always
            // falls inside an eight-digit string.
            if (!this.Parameters.ContainsKey(ctxCfgFlags1))
            {
                Parameters.Add(ctxCfgFlags1, ctxCfgFlags1Value);
            }
            String val = this.Parameters[ctxCfgFlags1];
            val = val.Remove(index, enableValue);
            // The value must stay within 0 to 15 so that "x1" writes exactly one digit and the
            // flags text keeps its length.
            val = val.Insert(index, value.ToString("x1", CultureInfo.InvariantCulture));
            Parameters[ctxCfgFlags1] = val;
        }

        private void SetCtxCfgFlags1PropertyFlagImpl(Int32 value, int byteIndex, byte setFlagValue)
        {
            byte val = this.GetCtxCfgFlags1PropertyByte(byteIndex);
            if (value != 0)
            {
                val |= setFlagValue;
            }
            else
            {
                // The complement of a single-bit mask, cast to a byte, clears only that bit; for
                // example, mask 4 clears bit 4 and turns 0xF into 0xB.
                int orVal = ~setFlagValue;
                val &= unchecked((byte)orVal);
            }
            this.SetCtxCfgFlags1PropertyByte(byteIndex, val);
        }

        private void SetStartInitialProgram(bool enable)
        {
            // Uses bit 0 of nibble 6, where a cleared bit marks the initial program as enabled.
            byte val = this.GetCtxCfgFlags1PropertyByte(startInitialProgramFlagByteIndex);
            if (enable)
            {
                val &= setStartInitialProgramFlagValue;
            }
            else
            {
                int orVal = unchecked((int)0xFFFFFF01);
                val |= unchecked((byte)orVal);
            }
            this.SetCtxCfgFlags1PropertyByte(startInitialProgramFlagByteIndex, val);
        }

        private void SetTimePropertyValue(string propertyName, int minutes)
        {
            // Minutes are stored as invariant decimal text, the same form DecodeParameters
            // produces.
            if (this.Parameters.ContainsKey(propertyName))
            {
                Parameters[propertyName] = minutes.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                Parameters.Add(propertyName, minutes.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static bool StringArrayContainsValue(String[] array, String value)
        {
            // The comparison ignores case, so a decoded name differing only in letter case still
            // selects the text or time handling.
            return Array.Exists(array, item => StringComparer.OrdinalIgnoreCase.Equals(item, value));
        }

        #endregion
    }
}

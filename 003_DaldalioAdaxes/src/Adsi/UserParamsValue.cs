/*
 * Holds a user-parameters attribute value as a reserved data block plus a case-insensitive
 * dictionary of named terminal-services properties, and converts it to and from the LDAP string
 * form. CreateFromLdapValue and Parse read the bytes as UTF-16 into a reserved block, a 'P'
 * signature, a 16-bit count and the properties. ToLdapValue and WriteData write the same layout
 * back. The typed properties read and write entries of the shared dictionary. Several of them pack
 * booleans into bits of the single CtxCfgFlags1 integer, creating it with its default value when
 * it is absent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class UserParamsValue
    {
        #region Nested types

        /// <summary>
        /// Keeps a reserved block that could not be parsed as callback options, and writes the same
        /// bytes back so a round trip does not change them.
        /// </summary>
        private class OpaqueUserParametersReservedData : UserParametersReservedData
        {
            private readonly byte[] data;

            public OpaqueUserParametersReservedData(byte[] data)
            {
                this.data = data;
            }

            public override void WriteData(UserParamsWriter writer)
            {
                writer.WriteBytes(data);
            }
        }

        #endregion

        /// <summary>
        /// The reserved block used by the parameterless constructor. It is 96 bytes long, the same
        /// as reservedDataLength, so the signature still lands where Parse and
        /// IsUserParametersString look for it.
        /// </summary>
        private static readonly byte[] defaultReservedData = new byte[]
            {
                0x43, 0x00, 0x74, 0x00, 0x78, 0x00, 0x43, 0x00, 0x66, 0x00, 0x67, 0x00, 0x50, 0x00,
                0x72, 0x00, 0x65, 0x00, 0x73, 0x00, 0x65, 0x00, 0x6E, 0x00, 0x74, 0x00, 0x20, 0x00,
                0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00,
                0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00,
                0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00,
                0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00,
                0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00, 0x20, 0x00
            };

        private UserParametersReservedData reservedData;

        public UserParamsValue()
            : this(new OpaqueUserParametersReservedData(defaultReservedData), Array.Empty<UserParamsTSProperty>())
        {
        }

        /// <summary>
        /// Duplicate names are compared without regard to case, and only the first occurrence is
        /// kept. CtxCfgPresent is added with its fixed value when the input lacks it, so even an
        /// empty property list produces a value with one property.
        /// </summary>
        public UserParamsValue(UserParametersReservedData reservedData, IList<UserParamsTSProperty> properties)
        {
            this.reservedData = reservedData;

            foreach (var property in properties)
            {
                if (!tsProperties.ContainsKey(property.Name))
                {
                    tsProperties.Add(property.Name, property);
                }
            }

            if (!tsProperties.ContainsKey(CtxCfgPresent))
            { 
                var pr = new UserParamsTSProperty(CtxCfgPresent, ctxCfgPresentValue);
                tsProperties.Add(pr.Name, pr);
            }
        }

        public UserParametersReservedData ReservedData
        {
            get => reservedData;
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                reservedData = value; 
            }
        }
        
        /// <summary>
        /// Field initializers run before any constructor body, so the constructor can fill this
        /// dictionary even though it is declared later. Ordinal, case-insensitive keys make
        /// "ctxshadow" and "CtxShadow" the same entry.
        /// </summary>
        private readonly Dictionary<string, UserParamsTSProperty> tsProperties
            = new Dictionary<string, UserParamsTSProperty>(StringComparer.OrdinalIgnoreCase);

        public const string DefaultHomeDrive = "Z:";

        #region TS properties

        public string ProfilePath
        {
            // Returns null when the property is absent. The setter rejects null but accepts an
            // empty string.
            get => GetParameterValue<string>(CtxWFProfilePath, null);
            set
            {
                if (value == null)
                {
                    throw new ArgumentException(AdsiStrings.ErrorValueDoesNotFallWithinTheExpectedRange);
                }
                SetParameterValue(CtxWFProfilePath, value);
            }
        }

        public string HomeDirectory
        {
            get => GetParameterValue<string>(CtxWFHomeDir, null);
            set
            {
                if (value == null)
                {
                    throw new ArgumentException(AdsiStrings.ErrorValueDoesNotFallWithinTheExpectedRange);
                }
                SetParameterValue(CtxWFHomeDir, value);

                // A home directory that is not a UNC path clears the drive. For example, "C:\Home"
                // sets the drive to "", while "\\srv\share" keeps the drive already stored.
                if (!IsNetworkPath(value))
                {
                    SetParameterValue(CtxWFHomeDirDrive, string.Empty);
                }
                // Makes sure the flags property exists, using its default value, whenever home
                // directory data is written.
                EnsureFlag1PropertyExist();
            }
        }

        public string HomeDrive
        {
            get => GetParameterValue<string>(CtxWFHomeDirDrive, null);
            set
            {
                if (value == null)
                {
                    throw new ArgumentException(AdsiStrings.ErrorValueDoesNotFallWithinTheExpectedRange);
                }

                // An empty drive and any value containing '%' skip the drive-letter check. Every
                // other value must pass IsDriveLetterFormCorrect or a COM bad-parameter exception
                // is raised.
                if (value.Length != 0 && value.IndexOf('%') < 0 &&
                    !HomeDirectoryArgumentValidator.IsDriveLetterFormCorrect(value))
                {
                    throw new ComExceptionBuilder(EAdsBadParameter, null).CreateException();
                }
                SetParameterValue(CtxWFHomeDirDrive, value);

                EnsureFlag1PropertyExist();
            }
        }

        public int AllowLogon
        {
            // The stored bit means logon is disabled, so the bit is inverted here and in the
            // setter. With no flags property the bit reads false, so AllowLogon reports 1.
            get => !GetFlag1Value(F1MSK_LOGONDISABLED) ? 1 : 0;

            set
            {
                bool flagSet = ConvertToBoolean(value);
                SetFlag1Value(!flagSet, F1MSK_LOGONDISABLED);
            }
        }

        public int EnableRemoteControl
        {
            // Reads 1 when the property is absent. The setter accepts only 0 through 4.
            get => GetParameterValue(CtxShadow, 1);
            set
            {
                if (value < 0 || value > 4)
                {
                    throw new ComExceptionBuilder(EAdsBadParameter, null).CreateException();
                }
                SetParameterValue(CtxShadow, value);
            }
        }

        public int MaxDisconnectionTime
        {
            // The three time limits are stored in milliseconds but exposed in minutes. See
            // GetMinutesParameterValue and SetMinutesParameterValue.
            get => GetMinutesParameterValue(CtxMaxDisconnectionTime);
            set => SetMinutesParameterValue(CtxMaxDisconnectionTime, value);
        }

        public int MaxConnectionTime
        {
            get => GetMinutesParameterValue(CtxMaxConnectionTime);
            set => SetMinutesParameterValue(CtxMaxConnectionTime, value);
        }

        public int MaxIdleTime
        {
            get => GetMinutesParameterValue(CtxMaxIdleTime);
            set => SetMinutesParameterValue(CtxMaxIdleTime, value);
        }

        public int ReconnectionAction
        {
            get => GetFlag1Value(F1MSK_RECONNECTSAME) ? 1 : 0;
            set
            {
                bool flagSet = ConvertToBoolean(value);
                SetFlag1Value(flagSet, F1MSK_RECONNECTSAME);
            }
        }

        public int BrokenConnectionAction
        {
            get => GetFlag1Value(F1MSK_RESETBROKEN) ? 1 : 0;
            set
            {
                bool flagSet = ConvertToBoolean(value);
                SetFlag1Value(flagSet, F1MSK_RESETBROKEN);
            }
        }
        public int ConnectClientDrivesAtLogon
        {
            // Unlike the reconnection and broken-connection flags, the client drive and printer
            // flags read as set (1) when the flags property is missing.
            get => GetFlag1Value(F1MSK_AUTOCLIENTDRIVES, true) ? 1 : 0;
            set
            {
                bool flagSet = ConvertToBoolean(value);
                SetFlag1Value(flagSet, F1MSK_AUTOCLIENTDRIVES);
            }
        }

        public int ConnectClientPrintersAtLogon
        {
            get => GetFlag1Value(F1MSK_AUTOCLIENTLPTS, true) ? 1 : 0;
            set
            {
                bool flagSet = ConvertToBoolean(value);
                SetFlag1Value(flagSet, F1MSK_AUTOCLIENTLPTS);
            }
        }

        public int DefaultToMainPrinter
        {
            get => GetFlag1Value(F1MSK_FORCECLIENTLPTDEF, true) ? 1 : 0;
            set
            {
                bool flagSet = ConvertToBoolean(value);
                SetFlag1Value(flagSet, F1MSK_FORCECLIENTLPTDEF);
            }
        }

        public string WorkDirectory
        {
            get => GetParameterValue<string>(CtxWorkDirectory, null);
            set
            {
                // Clearing the work directory removes the entry. The initial-program setting is
                // turned off only when InitialProgram is also empty. Any non-empty value turns it
                // on.
                if (string.IsNullOrEmpty(value))
                {
                    if (tsProperties.ContainsKey(CtxWorkDirectory))
                    {
                        tsProperties.Remove(CtxWorkDirectory);
                    }
                    if (string.IsNullOrEmpty(InitialProgram))
                        SetStartInitialProgram(false);
                }
                else
                {
                    SetParameterValue(CtxWorkDirectory, value);
                    SetStartInitialProgram(true);
                }
            }
        }

        public string InitialProgram
        {
            get => GetParameterValue<string>(CtxInitialProgram, null);
            set
            {
                // Mirrors WorkDirectory. The initial-program setting is turned off only when both
                // strings are empty.
                if (string.IsNullOrEmpty(value))
                {
                    if (tsProperties.ContainsKey(CtxInitialProgram))
                    {
                        tsProperties.Remove(CtxInitialProgram);
                    }
                    if (string.IsNullOrEmpty(WorkDirectory))
                        SetStartInitialProgram(false);
                }
                else
                {
                    SetParameterValue(CtxInitialProgram, value);
                    SetStartInitialProgram(true);
                }
            }
        }

        #endregion
        
        #region Parser

        /// <summary>
        /// Accepts only 0 and 1. For example, 2 or -1 raises the COM bad-parameter exception
        /// instead of being treated as true.
        /// </summary>
        private static bool ConvertToBoolean(int value)
        {
            if (value == 0)
                return false;
            if (value == 1)
                return true;
            throw new ComExceptionBuilder(EAdsBadParameter, null).CreateException();
        }

        #endregion
        
        #region IsUserParametersString

        private const char signatureChar = 'P';
        private const int reservedDataLength = 96;

        /// <summary>
        /// Encodes the string as UTF-16, skips the 96-byte reserved block and checks that the next
        /// character is 'P'. Null, a string that ends within the reserved block, or an
        /// InvalidOperationException from the read all give false.
        /// </summary>
        public static bool IsUserParametersString(string str)
        {
            if (str == null)
                return false;

            var reader = new UserParamsReader(Encoding.Unicode.GetBytes(str));
            reader.SkipBytes(reservedDataLength);

            if (reader.EndOfData)
                return false;

            try
            {
                return reader.ReadChar() == signatureChar;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        #endregion

        #region CreateFromLdapValue

        private const int maxTimeValueInMinutes = 71580;
        private const int minTimeValueInMinutes = 0;
        private const int ctxCfgPresentValue = -1341448619;
        private const int ctxCfgFlags1DefaultValue = -1876889600;

        /// <summary>
        /// Null or any type other than string or byte[] yields a default value. A byte[] is decoded
        /// as UTF-8 into a string first. Either way the string is re-encoded as UTF-16 for the
        /// reader, which is the inverse of ToLdapValue.
        /// </summary>
        public static UserParamsValue CreateFromLdapValue(object ldapValue)
        {
            if (ldapValue == null)
                return new UserParamsValue();

            string binaryString = ldapValue as string;
            if (binaryString == null)
            {
                byte[] binaryData = ldapValue as byte[];
                if (binaryData == null)
                    return new UserParamsValue();

                binaryString = Encoding.UTF8.GetString(binaryData);
            }

            return Parse(new UserParamsReader(Encoding.Unicode.GetBytes(binaryString)));
        }

        /// <summary>
        /// Data that ends right after the reserved block is accepted as a value with no listed
        /// properties. A wrong signature character throws FormatException.
        /// </summary>
        public static UserParamsValue Parse(
            UserParamsReader reader)
        {
            var reservedData = ParseReservedData(reader.ReadBytes(reservedDataLength));

            if (reader.EndOfData)
                return new UserParamsValue(reservedData, Array.Empty<UserParamsTSProperty>());
            if (reader.ReadChar() != signatureChar)
                throw new FormatException();

            short countValues = reader.ReadInt16();

            var tsProperties = new List<UserParamsTSProperty>(countValues);

            for (var itemNum = 0; itemNum < countValues; ++itemNum)
            {
                // A property that fails to parse stops the loop. The properties read before it are
                // kept, and the rest of the data is ignored.
                try
                {
                    var property = UserParamsTSProperty.Parse(reader);
                    tsProperties.Add(property);
                }
                catch (Exception)
                {
                    break;
                }
            }

            return new UserParamsValue(reservedData, tsProperties);
        }

        /// <summary>
        /// Tries the structured callback-options form first. A FormatException from it makes the
        /// bytes be kept as an opaque block instead.
        /// </summary>
        private static UserParametersReservedData ParseReservedData(byte[] reservedDataBytes)
        {
            try
            {
                return new UserParametersCallbackConfigurationOptions(reservedDataBytes);
            }
            catch (FormatException)
            {
            }
            return new OpaqueUserParametersReservedData(reservedDataBytes);
        }
        #endregion

        #region GetLdapValue

        /// <summary>
        /// Writes the same layout that Parse reads: reserved block, signature, count as a 16-bit
        /// value, then each property in dictionary enumeration order.
        /// </summary>
        public void WriteData(UserParamsWriter writer)
        {
            reservedData.WriteData(writer);
            
            writer.WriteChar(signatureChar);
            writer.WriteInt16((short)tsProperties.Count);
            foreach (var kvp in tsProperties)
            {
                kvp.Value.WriteData(writer);
            }
        }

        /// <summary>
        /// Builds the attribute bytes and returns them as a UTF-16 string, which
        /// CreateFromLdapValue accepts back.
        /// </summary>
        public string ToLdapValue()
        {
            using (var memoryStream = new UserParamsWriter())
            {
                WriteData(memoryStream);
                return Encoding.Unicode.GetString(memoryStream.ToArray());
            }
        }

        #endregion

        #region Get and set values

        /// <summary>
        /// The stored object is cast to T, so asking for a type other than the one stored throws
        /// InvalidCastException. An absent name returns defaultValue.
        /// </summary>
        public T GetParameterValue<T>(string parameterName, T defaultValue = default(T))
        {
            if (!tsProperties.TryGetValue(parameterName, out var property))
                return defaultValue;
            return (T)property.Value;
        }

        private int GetMinutesParameterValue(string parameterName)
        {
            // The stored int is reinterpreted as uint before dividing, so values above
            // int.MaxValue read back correctly. For example, 40000 minutes is stored as
            // -1894967296, read as 2400000000 ms, and divided by 60000 gives 40000.
            var miliseconds = (uint)GetParameterValue(parameterName, 0);
            var minutes = (int)(miliseconds / 1000 / 60);
            return minutes;
        }

        private void SetMinutesParameterValue(string parameterName, int newValue)
        {
            if (newValue < minTimeValueInMinutes || newValue > maxTimeValueInMinutes)
            {
                throw new ComExceptionBuilder(EAdsBadParameter, null).CreateException();

            }
            // Accepts 0 to 71580 minutes. The int product can exceed int.MaxValue, for example
            // 71580 * 60000 = 4294800000. With unchecked arithmetic it wraps, and the uint and int
            // casts keep the bit pattern that GetMinutesParameterValue undoes.
            var milisecondsValue = (uint)(newValue * 1000 * 60);
            SetParameterValue(parameterName, (int)milisecondsValue);
        }

        private bool GetFlag1Value(int flagMask, bool defaultValue = false)
        {
            if (!tsProperties.TryGetValue(CtxCfgFlags1, out var property))
                return defaultValue;
            return ((int)property.Value & flagMask) != 0;
        }

        /// <summary>
        /// Creates CtxCfgFlags1 with its default bits when missing and then sets or clears only the
        /// given mask. Other bits are left as they are.
        /// </summary>
        private void SetFlag1Value(bool value, int flagMask)
        {
            int cfgFlags;
            UserParamsTSProperty property;
            if (!tsProperties.TryGetValue(CtxCfgFlags1, out property))
            {
                cfgFlags = ctxCfgFlags1DefaultValue;
                property = new UserParamsTSProperty(CtxCfgFlags1, cfgFlags);
                tsProperties.Add(CtxCfgFlags1, property);
            }
            else
            {
                cfgFlags = (int)property.Value;
            }

            if (value)
                cfgFlags |= flagMask;
            else
                cfgFlags &= ~flagMask;

            property.Value = cfgFlags;
        }

        private void EnsureFlag1PropertyExist()
        {
            if (!tsProperties.ContainsKey(CtxCfgFlags1))
            {
                var pr = new UserParamsTSProperty(CtxCfgFlags1, ctxCfgFlags1DefaultValue);
                tsProperties.Add(CtxCfgFlags1, pr);
            }
        }

        /// <summary>
        /// Adds the property when missing, otherwise replaces its value in place under the existing
        /// key.
        /// </summary>
        private void SetParameterValue(string parameterName, object parameterValue)
        {
            UserParamsTSProperty property;
            if (!tsProperties.TryGetValue(parameterName, out property))
            {
                property = new UserParamsTSProperty(parameterName, parameterValue);
                tsProperties.Add(parameterName, property);
            }
            property.Value = parameterValue;
        }

        /// <summary>
        /// The stored bit means the initial program is inherited, so enabling the user's own
        /// program clears it.
        /// </summary>
        private void SetStartInitialProgram(bool enable)
        {
            SetFlag1Value(!enable, F1MSK_INHERITINITIALPROGRAM);
        }
        #endregion

        #region Private constants

        private const string CtxCfgPresent = "CtxCfgPresent";
        private const string CtxCfgFlags1 = "CtxCfgFlags1";
        private const string CtxWFProfilePath = "CtxWFProfilePath";
        private const string CtxWFHomeDir = "CtxWFHomeDir";
        private const string CtxWFHomeDirDrive = "CtxWFHomeDirDrive";
        private const string CtxShadow = "CtxShadow";
        private const string CtxMaxDisconnectionTime = "CtxMaxDisconnectionTime";
        private const string CtxMaxConnectionTime = "CtxMaxConnectionTime";
        private const string CtxMaxIdleTime = "CtxMaxIdleTime";
        private const string CtxWorkDirectory = "CtxWorkDirectory";
        private const string CtxInitialProgram = "CtxInitialProgram";

        /// <summary>
        /// The COM error code passed to ComExceptionBuilder by the range and drive-format checks.
        /// </summary>
        private const int EAdsBadParameter = unchecked((int)0x80005008);

        // ReSharper disable InconsistentNaming
        private const int F1MSK_FORCECLIENTLPTDEF = 0x0000_2000;
        /// <summary>
        /// Bit masks inside the CtxCfgFlags1 integer that the flag properties read and write
        /// through GetFlag1Value and SetFlag1Value.
        /// </summary>
        private const int F1MSK_AUTOCLIENTLPTS = 0x0000_4000;
        private const int F1MSK_AUTOCLIENTDRIVES = 0x0000_8000;
        private const int F1MSK_LOGONDISABLED = 0x0001_0000;
        private const int F1MSK_RECONNECTSAME = 0x0002_0000;
        private const int F1MSK_RESETBROKEN = 0x0004_0000;
        private const int F1MSK_INHERITINITIALPROGRAM = 0x1000_0000;
        // ReSharper restore InconsistentNaming
        #endregion

        #region Helpers
        public static bool IsNetworkPath(string path)
        {
            // Only a path starting with two backslashes counts as a network path. Null and empty
            // give false.
            return !string.IsNullOrEmpty(path) && path.StartsWith("\\\\", StringComparison.Ordinal);
        }
        #endregion
    }
}

/*
 * Holds one named property as a name and a typed value, and converts it to and from a binary
 * record. Parse reads a header of three 16-bit fields, then a UTF-16 name and a value stored as
 * hex text. It decodes each pair of hex characters into a raw byte. Which of the four name sets
 * holds the name decides whether the value becomes an int, a byte, an ASCII string or a UTF-16
 * string; a name in none of them keeps its raw bytes. WriteData reverses this, writing lowercase
 * hex text and 1 in the third header field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
    class UserParamsTSProperty
    {
        /// <summary>
        /// Names whose decoded bytes are read as a 32-bit int. All four sets compare
        /// case-insensitively, so "ctxshadow" matches CtxShadow.
        /// </summary>
        private static readonly HashSet<string> Int32PropertyNames = new(StringComparer.OrdinalIgnoreCase)
        {
            CtxCfgPresentName, 
            CtxCfgFlags1Name, 
            CtxCallBackName, 
            CtxKeyboardLayoutName, 
            CtxMaxConnectionTimeName, 
            CtxMaxDisconnectionTimeName, 
            CtxMaxIdleTimeName, 
            CtxShadowName,
        };
        /// <summary>
        /// The one name decoded to a single byte; a decoded value of any other length throws
        /// FormatException.
        /// </summary>
        private static readonly HashSet<string> BytePropertyNames = new(StringComparer.OrdinalIgnoreCase)
        {
            CtxMinEncryptionLevelName,
        };
        private static readonly HashSet<string> StringPropertyNames = new(StringComparer.OrdinalIgnoreCase)
        {
            CtxNWLogonServerName, 
            CtxWFHomeDirName, 
            CtxWFHomeDirDriveName,
            CtxInitialProgramName, 
            CtxWFProfilePathName, 
            CtxWorkDirectoryName, 
            CtxCallbackNumberName,
        };
        /// <summary>
        /// Wide-string names: their values are decoded as UTF-16, and on write are encoded as
        /// UTF-16 with a trailing NUL.
        /// </summary>
        private static readonly HashSet<string> UnicodeStringPropertyNames = new(StringComparer.OrdinalIgnoreCase)
        {
            CtxWFHomeDirWName,
            CtxInitialProgramWName,
            CtxWFProfilePathWName,
            CtxWorkDirectoryWName,
        };

        public const string CtxCfgPresentName = "CtxCfgPresent";
        public const string CtxCfgFlags1Name = "CtxCfgFlags1";
        public const string CtxCallBackName = "CtxCallBack";
        public const string CtxKeyboardLayoutName = "CtxKeyboardLayout";
        public const string CtxMinEncryptionLevelName = "CtxMinEncryptionLevel";
        public const string CtxNWLogonServerName = "CtxNWLogonServer";
        public const string CtxWFHomeDirName = "CtxWFHomeDir";
        public const string CtxWFHomeDirWName = "CtxWFHomeDirW";
        public const string CtxWFHomeDirDriveName = "CtxWFHomeDirDrive";
        public const string CtxInitialProgramName = "CtxInitialProgram";
        public const string CtxInitialProgramWName = "CtxInitialProgramW";
        public const string CtxMaxConnectionTimeName = "CtxMaxConnectionTime";
        public const string CtxMaxDisconnectionTimeName = "CtxMaxDisconnectionTime";
        public const string CtxMaxIdleTimeName = "CtxMaxIdleTime";
        public const string CtxWFProfilePathName = "CtxWFProfilePath";
        public const string CtxWFProfilePathWName = "CtxWFProfilePathW";
        public const string CtxShadowName = "CtxShadow";
        public const string CtxWorkDirectoryName = "CtxWorkDirectory";
        public const string CtxWorkDirectoryWName = "CtxWorkDirectoryW";
        public const string CtxCallbackNumberName = "CtxCallbackNumber";

        private readonly string name;
        /// <summary>
        /// The runtime type depends on the name: int, byte, string, byte[] or null. It can be
        /// replaced before WriteData, but a value of any other type fails the byte[] cast in
        /// ConvertPropertyValueToBytes.
        /// </summary>
        private object _value;

        public UserParamsTSProperty(string name, object value)
        {
            this.name = name;
            _value = value;
        }

        public string Name => name;
        public object Value
        {
            get => _value;
            set => _value = value;
        }

        public static UserParamsTSProperty Parse(UserParamsReader dataReader)
        {
            // Both sizes are byte counts. The third 16-bit header field is skipped; WriteData
            // always writes 1 there.
            var nameSize = dataReader.ReadInt16();
            var valueSize = dataReader.ReadInt16();
            dataReader.SkipBytes(2);

            // The name size counts bytes, so a 10-character name takes 20 bytes of UTF-16.
            var nameBytes = dataReader.ReadBytes(nameSize);
            var name = System.Text.Encoding.Unicode.GetString(nameBytes);

            var valueBytes = dataReader.ReadBytes(valueSize);
            var value = ParseParameterValue(name, valueBytes);

            return new UserParamsTSProperty(name, value);
        }

        public void WriteData(UserParamsWriter writer)
        {
            var nameBytes = System.Text.Encoding.Unicode.GetBytes(name);
            // For wide-string names a string is turned into UTF-16 plus NUL here, so the
            // conversion below only hex-encodes the bytes. For example, "ab" becomes 61 00 62 00
            // 00 00, written as "610062000000" (12 bytes).
            var valueBytes = ConvertPropertyValueToBytes(
                _value is string stringValue && UnicodeStringPropertyNames.Contains(name)
                    ? System.Text.Encoding.Unicode.GetBytes(stringValue + "\0")
                    : _value);

            // These lengths are taken after hex encoding, so each raw value byte counts as two.
            writer.WriteInt16((short)nameBytes.Length);
            writer.WriteInt16((short)valueBytes.Length);
            writer.WriteInt16(1);
            writer.WriteBytes(nameBytes);
            writer.WriteBytes(valueBytes);
        }

        private static object ParseParameterValue(string parameterName, byte[] valueBytes)
        {
            // Each raw byte is stored as two hex characters, so an odd length cannot be decoded.
            if (valueBytes.Length % 2 != 0)
            {
                throw new FormatException();
            }

            var rawValueBytes = new byte[valueBytes.Length / 2];

            for (var i = 0; i < rawValueBytes.Length; i++)
            {
                // The high character is worth 16 times its digit. For example, '1' and 'f' give
                // 1*16 + 15 = 31 (0x1F).
                rawValueBytes[i] = (byte)(
                    ConvertHexToDigit(valueBytes[i * 2]) * 16
                    + ConvertHexToDigit(valueBytes[i * 2 + 1]));
            }

            if (Int32PropertyNames.Contains(parameterName))
            {
                // This reads the first four bytes in machine byte order. On little-endian,
                // "01000000" gives 1; fewer than four bytes throws.
                return BitConverter.ToInt32(rawValueBytes, 0);
            }

            if (BytePropertyNames.Contains(parameterName))
            {
                if (rawValueBytes.Length != 1)
                {
                    throw new FormatException();
                }

                return rawValueBytes[0];
            }

            if (StringPropertyNames.Contains(parameterName))
            {
                // Trailing NULs are stripped, which matches the NUL terminator that
                // ConvertPropertyValueToBytes appends on write.
                return System.Text.Encoding.ASCII.GetString(rawValueBytes).TrimEnd('\0');
            }

            if (UnicodeStringPropertyNames.Contains(parameterName))
            {
                return System.Text.Encoding.Unicode.GetString(rawValueBytes).TrimEnd('\0');
            }

            // Unknown names keep their raw bytes, and the byte[] branch re-encodes them unchanged,
            // so they round-trip.
            return rawValueBytes;
        }

        private static byte ConvertHexToDigit(byte hexCode)
        {
            // Letters map by their offset from 'A' or 'a' through 'Z' or 'z', so 'G' gives 16. Any
            // other character gives 0.
            if (hexCode >= '0' && hexCode <= '9')
            {
                return (byte)(hexCode - '0');
            }

            if (hexCode >= 'A' && hexCode <= 'Z')
            {
                return (byte)(hexCode - 'A' + 10);
            }

            if (hexCode >= 'a' && hexCode <= 'z')
            {
                return (byte)(hexCode - 'a' + 10);
            }

            return 0;
        }

        private static byte[] ConvertPropertyValueToBytes(object value)
        {
            if (value is null)
            {
                // A null value is written with a value size of 0.
                return Array.Empty<byte>();
            }

            byte[] result;

            if (value is string stringValue)
            {
                // A string is written as ASCII with a NUL terminator. Values for the wide-string (W)
                // names are already turned into UTF-16 bytes by WriteData before they reach here.
                result = System.Text.Encoding.ASCII.GetBytes(stringValue + "\0");
            }
            else if (value.GetType() == typeof(int))
            {
                // This uses four bytes in machine byte order; 1 on little-endian gives 01 00 00
                // 00.
                result = BitConverter.GetBytes((int)value);
            }
            else if (value.GetType() == typeof(byte))
            {
                result = new[] { (byte)value };
            }
            else
            {
                // Any value that is not a string, int or byte must be a byte[] here, or the cast
                // throws InvalidCastException.
                result = (byte[])value;
            }

            var hexValueBytes = new byte[result.Length * 2];
            for (var i = 0; i < result.Length; i++)
            {
                // Lowercase hex, so 0x1F becomes "1f", and the character codes are stored as
                // bytes. Parse accepts either case.
                var hexText = result[i].ToString("x2", CultureInfo.InvariantCulture);
                hexValueBytes[i * 2] = (byte)hexText[0];
                hexValueBytes[i * 2 + 1] = (byte)hexText[1];
            }

            return hexValueBytes;
        }
    }
}

using System;
using System.Text;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The reserved part of the user parameters blob in the remote access form: 48 UTF-16
    /// characters, the "m:" block, then the 'd' signature, the dial-in privilege character and the
    /// callback number, padded with spaces.
    /// </summary>
    class UserParametersCallbackConfigurationOptions : UserParametersReservedData
    {
        private const int reservedDataLength = 96;
        private const int charCount = reservedDataLength / 2;
        private const int dialSignatureIndex = 22;
        private const int privilegeIndex = dialSignatureIndex + 1;
        private const char dialSignature = 'd';
        private const char macSignature = 'm';

        private readonly char[] chars;

        /// <summary>
        /// The default form: no callback number and a zero privilege.
        /// </summary>
        public UserParametersCallbackConfigurationOptions()
        {
            chars = new string(' ', charCount).ToCharArray();
            chars[0] = macSignature;
            chars[1] = ':';
            chars[dialSignatureIndex] = dialSignature;
            chars[privilegeIndex] = '\0';
        }

        /// <summary>
        /// Reads the reserved bytes.
        /// </summary>
        /// <exception cref="FormatException">The bytes are not in the remote access form.</exception>
        public UserParametersCallbackConfigurationOptions(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (data.Length != reservedDataLength)
            {
                throw new FormatException();
            }

            chars = Encoding.Unicode.GetChars(data);
            if (chars[0] != macSignature || chars[dialSignatureIndex] != dialSignature)
            {
                throw new FormatException();
            }
        }

        /// <summary>
        /// The dial-in privilege bits.
        /// </summary>
        public int UserPrivilege
        {
            get
            {
                return chars[privilegeIndex];
            }
            set
            {
                chars[privilegeIndex] = (char)value;
            }
        }

        public override void WriteData(UserParamsWriter writer)
        {
            writer.WriteBytes(Encoding.Unicode.GetBytes(chars));
        }
    }
}

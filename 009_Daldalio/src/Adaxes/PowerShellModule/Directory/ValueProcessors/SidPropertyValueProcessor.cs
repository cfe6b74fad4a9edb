/*
 * Converts a SID attribute. Directory values arrive as binary and become SecurityIdentifier
 * objects. Values sent to the directory or used in filters may be a SecurityIdentifier, a SID
 * string or a byte array, and are written back in binary form.
 */
using System;
using System.Globalization;
using System.Security.Principal;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a value processor of the Sid property.
    /// </summary>
    internal class SidPropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public SidPropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        {
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return ConvertToSid(arbitraryValue);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            // Expects the directory value to be a byte array with the SID starting at offset 0.
            // Any other type throws InvalidCastException.
            return new SecurityIdentifier((byte[])directoryValue, 0);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            var tmpSecurityIdentifier = ConvertToSid(propertyValue);

            // The buffer is sized to BinaryLength so GetBinaryForm can fill it exactly from offset
            // 0.
            byte[] tmpResult = new byte[tmpSecurityIdentifier.BinaryLength];
            tmpSecurityIdentifier.GetBinaryForm(tmpResult, 0);

            return tmpResult;
        }

        /// <summary>
        /// Uses exact type checks. A string must be in SID string form such as "S-1-5-32-544", and
        /// a byte array is read from offset 0. Other types throw NotSupportedException, and null
        /// throws at GetType.
        /// </summary>
        private static SecurityIdentifier ConvertToSid(object obj)
        {
            if (obj.GetType() == typeof(SecurityIdentifier))
                return (SecurityIdentifier)obj;
            
            if (obj.GetType() == typeof(string))
                return new SecurityIdentifier((string)obj);

            if (obj.GetType() == typeof(byte[]))
                return new SecurityIdentifier((byte[])obj, 0);

            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorConvertToTypeTemplate,
                    obj.GetType().FullName,
                    typeof(SecurityIdentifier).FullName));
        }
    }
}

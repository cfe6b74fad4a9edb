using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Converts directory property values to strings.
    /// </summary>
    /// <remarks>
    /// This class acts as a thin layer encapsulating type conversion gimmicks.
    /// </remarks>
    public static class PropertyValueConverter
    {
        /// <summary>
        /// Converts a directory property value to string.
        /// </summary>
        /// <param name="propertyValue">Property value to convert.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Value as string. This method never returns <c>null</c>, 
        /// so empty string may be returned instead of <c>null</c> value.</returns>
        public static string ConvertToString(object propertyValue, string propertyName)
        {
            // A null value yields an empty string rather than null, so callers can concatenate the
            // result without checking.
            if (propertyValue == null)
            {
                return string.Empty;
            }

            string s = propertyValue as string;
            if (s != null)
            {
                return s;
            }

            // Byte arrays are the only type given special treatment; any other non-string value
            // falls through to its own ToString.
            byte[] bytes = propertyValue as byte[];

            if (bytes != null)
            {
                //
                // GUIDs and SIDs are decoded when the property name tells their type;
                // if decoding fails, the value is shown as a hex string.
                //
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectGuid"))
                {
                    try
                    {
                        // An empty format string gives the default hyphenated form, and the
                        // invariant culture keeps the output independent of the current thread
                        // culture.
                        return new Guid(bytes)
                            .ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectSid"))
                {
                    try
                    {
                        // Any exception from SID decoding is swallowed so that a malformed SID
                        // still shows as hex instead of failing the whole conversion.
                        return new Sid(bytes, 0).ToString();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Only the first 1024 bytes are shown as hex for larger values, which keeps the
                // text bounded for big binary attributes.
                return bytes.Length > 1024 
                    ? Transform.ToHexString(bytes, 0, 1024) 
                    : Transform.ToHexString(bytes);
            }
            else
            {
                return propertyValue.ToString();
            }
        }
    }
}

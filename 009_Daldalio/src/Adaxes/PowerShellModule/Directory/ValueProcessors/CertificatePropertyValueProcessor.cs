/*
 * Converts between X509Certificate objects shown to the user and the raw DER bytes kept in the
 * attribute, and writing sends each value through the same input conversion first.
 */
using System.Security.Cryptography.X509Certificates;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a handler for certificates kept as DER bytes (userCertificate).
    /// </summary>
    internal class CertificatePropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public CertificatePropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        { }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            var certificate = arbitraryValue as X509Certificate;
            if (certificate != null)
                return certificate;

            // Any value that is not already a certificate must be a byte array, or the cast throws
            // InvalidCastException.
            return new X509Certificate((byte[])arbitraryValue);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            var bytes = directoryValue as byte[];
            // A value that is not a byte array, including null, reads as null instead of throwing.
            return bytes == null ? null : new X509Certificate(bytes);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            // Accepts either a certificate or bytes and writes the certificate's encoded bytes.
            return ((X509Certificate)ConvertFromArbitraryValueCore(propertyValue)).GetRawCertData();
        }
    }
}

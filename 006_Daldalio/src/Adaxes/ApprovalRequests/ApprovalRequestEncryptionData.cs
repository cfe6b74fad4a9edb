/*
 * Sets the key and initialization vector sizes for approval request encryption data (32 and 16
 * bytes) and makes random blobs of their combined size. Build hands such a blob to the inherited
 * SetBinaryData on a new instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.ApprovalRequests
{
    [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1649:File name must match first type name", Justification = "Ok here")]
    public class ApprovalRequestEncryptionData : EncryptionData
    {
        private const int keyLength = 32;
        private const int initializationVectorLength = 16;

        public override int GetKeyLength()
        {
            return keyLength;
        }

        public override int GetInitializationVectorLength()
        {
            return initializationVectorLength;
        }

        public static ApprovalRequestEncryptionData Build(byte[] data)
        {
            ApprovalRequestEncryptionData encryptionData = new ApprovalRequestEncryptionData();
            encryptionData.SetBinaryData(data);
            return encryptionData;
        }

        /// <summary>
        /// RandomNumberGenerator.GetBytes returns 48 fresh random bytes on every call. The literal
        /// is written out rather than built from keyLength and initializationVectorLength, so
        /// changing either constant means changing it by hand.
        /// </summary>
        public static byte[] GenerateEncryptionData()
        {
            // We use 256 bit key and 16 byte iv, which makes total of 48 bytes.
            return RandomNumberGenerator.GetBytes(48);
        }
    }
}

/*
 * Holds a TOTP enrollment (authenticator application, secret and enrollment time) and converts it
 * to and from one string of the form application#secret#ticks. The secret is encrypted with AES
 * keyed by the owning object's GUID before Base32 encoding, so the same GUID must be passed to
 * Serialize and TryParse. TryGetApplication reads only the first part and needs no GUID or
 * decryption. SerializationParts does the splitting, number formatting and Base32 work, while the
 * outer class handles encryption and the enum and DateTime conversions.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal class TotpEnrollmentInfo
    {
        #region CONSTS

        /// <summary>
        /// Must not occur inside any of the three parts, because parsing splits on every occurrence
        /// and then requires exactly three pieces.
        /// </summary>
        private const char separator = '#';

        #endregion

        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM application;
        private readonly byte[] secretCode;
        private readonly DateTime enrollmentTime;

        #region CONSTRUCTORS

        internal TotpEnrollmentInfo(ADM_TOTPENROLLMENTAPPLICATION_ENUM application, byte[] secretCode, DateTime enrollmentTime)
        {
            this.application = application;
            this.secretCode = secretCode;
            this.enrollmentTime = enrollmentTime;
        }

        #endregion

        #region PROPERTIES

        public byte[] SecretCode
        {
            get { return this.secretCode; }
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM Application
        {
            get { return this.application; }
        }

        public DateTime EnrollmentTime
        {
            get { return this.enrollmentTime; }
        }

        #endregion

        #region METHODS

        public string Serialize(Guid objectGuid)
        {
            // Only the tick count of the time is stored, so its DateTimeKind is lost; TryParse
            // always restores the value as UTC.
            var values = new SerializationParts
            {
                Application = (int)this.application,
                EnrollmentTime = this.enrollmentTime.Ticks,
            };

            using (var encryptor = CreateEncryptor(objectGuid))
            {
                values.SecretCode = encryptor.Encrypt(this.secretCode);
            }

            // For example, application 2 and ticks 100 with encrypted bytes E give "2#" +
            // Base32(E) + "#100".
            return values.ToString();
        }

        public static bool TryParse(
            string str, Guid objectGuid, out TotpEnrollmentInfo enrollmentInfo)
        {
            SerializationParts values;
            if (!SerializationParts.TryParse(str, out values))
            {
                enrollmentInfo = null;
                return false;
            }

            // The enum cast does not check range, so any integer in the string becomes an
            // application value.
            var application = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)values.Application;
            var secretCode = values.SecretCode;

            using (var encryptor = CreateEncryptor(objectGuid))
            {
                // Decryption runs only after the text has parsed, and errors from decrypting are
                // not caught here, so they reach the caller.
                secretCode = encryptor.Decrypt(secretCode);
            }

            var isoDate = new DateTime(values.EnrollmentTime, DateTimeKind.Utc);
            enrollmentInfo = new TotpEnrollmentInfo(application, secretCode, isoDate);
            return true;
        }

        // Tries to get the enrollment application.
        public static bool TryGetApplication(
            string str, out ADM_TOTPENROLLMENTAPPLICATION_ENUM result)
        {
            // Set to 0 so the out value is defined when parsing fails.
            result = 0;
            SerializationParts values;
            if (!SerializationParts.TryParse(str, out values))
            {
                return false;
            }

            result = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)values.Application;
            return true;
        }

        #endregion

        #region HELPERS

        private static SymmetricEncryptor CreateEncryptor(Guid userGuid)
        {
            // Key and IV are both the 16 bytes of the GUID, which gives AES a 128-bit key, so
            // encrypting and decrypting need the same GUID.
            Aes algorithm = Aes.Create();
            algorithm.Key = userGuid.ToByteArray();
            algorithm.IV = userGuid.ToByteArray();
            return new SymmetricEncryptor(algorithm);
        }

        #endregion

        private class SerializationParts
        {
            #region PROPERTIES

            public int Application { get; set; }

            public byte[] SecretCode { get; set; }

            public long EnrollmentTime { get; set; }

            #endregion

            #region METHODS

            public override string ToString()
            {
                string app = this.Application
                    .ToString(CultureInfo.InvariantCulture);
                string code = Base32Encoder.ToBase32String(this.SecretCode);
                string time = this.EnrollmentTime
                    .ToString(CultureInfo.InvariantCulture);
                return string.Join(
                    separator.ToString(),
                    app,
                    code,
                    time);
            }

            public static bool TryParse(string str, out SerializationParts result)
            {
                result = null;
                if (string.IsNullOrEmpty(str))
                {
                    return false;
                }

                string[] strs = str.Split(separator);
                // Requires exactly three pieces: "1#ABC#5" passes, "1##5" fails the empty check
                // below, and "1#A#B#5" fails here with four pieces.
                if (strs.Length != 3)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(strs[0]) ||
                    string.IsNullOrEmpty(strs[1]) ||
                    string.IsNullOrEmpty(strs[2]))
                {
                    return false;
                }

                int app;
                // Uses invariant culture with NumberStyles.Integer to match ToString, so
                // surrounding whitespace and a leading sign are accepted.
                if (!Int32.TryParse(strs[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out app))
                {
                    return false;
                }

                var code = Base32Encoder.FromBase32String(strs[1]);

                long time;
                if (!Int64.TryParse(strs[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out time))
                {
                    return false;
                }

                result = new SerializationParts
                {
                    Application = app,
                    SecretCode = code,
                    EnrollmentTime = time
                };

                return true;
            }

            #endregion
        }
    }
}

/*
 * Stores one TOTP enrollment as text and reads it back. ToString joins the application's numeric
 * value, the Base32 form of the secret and the enrollment time in ticks with '#'. TryParse splits
 * such a string and rebuilds the object from the three parts.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class TotpEnrollmentInfo
    {
        private const char separator = '#';

        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM application;
        private readonly byte[] secretCode;
        private readonly DateTime enrollmentTime;

        internal TotpEnrollmentInfo(ADM_TOTPENROLLMENTAPPLICATION_ENUM application, byte[] secretCode, DateTime enrollmentTime)
        {
            this.application = application;
            this.secretCode = secretCode;
            this.enrollmentTime = enrollmentTime;
        }

        public byte[] SecretCode
        {
            get
            {
                return secretCode;
            }
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM Application
        {
            get
            {
                return application;
            }
        }

        public DateTime EnrollmentTime
        {
            get
            {
                return enrollmentTime;
            }
        }

        /// <summary>
        /// For example, application value 2, a secret that encodes to "ABCD" and 5000 ticks give
        /// "2#ABCD#5000". Only the ticks are written, not the DateTime kind.
        /// </summary>
        public override string ToString()
        {
            var appIdStr = ((int)application).ToString(CultureInfo.InvariantCulture);
            var secretCodeStr = Base32Encoder.ToBase32String(secretCode);
            var enrollmentTimeTckStr = enrollmentTime.Ticks.ToString(CultureInfo.InvariantCulture);

            return string.Join(
                  separator.ToString(), 
                  appIdStr,
                  secretCodeStr, 
                  enrollmentTimeTckStr
                  );
        }

        /// <summary>
        /// Returns false with a null result for null or empty text, a part count other than three,
        /// any empty part, or an application or tick value that is not an integer. The application
        /// number is cast without a range check, so undefined values pass.
        /// </summary>
        public static bool TryParse(string str, out TotpEnrollmentInfo enrollmentInfo)
        {
            if (string.IsNullOrEmpty(str))
            {
                enrollmentInfo = null;
                return false;
            }
            var parts = str.Split(separator);
            if (parts.Length != 3)
            {
                enrollmentInfo = null;
                return false;
            }

            if (string.IsNullOrEmpty(parts[0]) || string.IsNullOrEmpty(parts[1]) || string.IsNullOrEmpty(parts[2]))
            {
                enrollmentInfo = null;
                return false;
            }
            int appInt;
            if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out appInt))
            {
                enrollmentInfo = null;
                return false;
            }
            var app = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)appInt;

            var secretCode = Base32Encoder.FromBase32String(parts[1]);

            long dt;
            if (!long.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out dt))
            {
                enrollmentInfo = null;
                return false;
            }
            // The ticks are always read back as UTC, whatever kind the saved time had.
            var dti = new DateTime(dt, DateTimeKind.Utc);

            enrollmentInfo = new TotpEnrollmentInfo(app, secretCode, dti);
            return true;
        }
    }
}

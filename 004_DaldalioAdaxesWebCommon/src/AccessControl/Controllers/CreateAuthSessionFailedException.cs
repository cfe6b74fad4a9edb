/*
 * Raised when an authentication session cannot be created, this exception carries extra details
 * and at most one cause: a brute-force protection error type or a directory logon failure reason.
 * The two-argument constructor leaves both causes null. The other constructors each set one cause
 * and explicitly clear the other. GetObjectData writes all three extra values under fixed field
 * names for serialization.
 */
using System;
using System.Runtime.Serialization;

using ADSILogonFailureReason = Daldalio.Adaxes.Adsi.LogonFailureReason;
using BruteForceProtectionErrorType =
    Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection.BruteForceProtectionErrorType;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    [Serializable]
    public class CreateAuthSessionFailedException : Exception, ISerializable
    {
        private const string fieldNameDetails = "Details";
        private string details;

        private const string fieldNameBruteForceErrorType = "BruteForceErrorType";
        /// <summary>
        /// Null unless the brute-force constructor was used.
        /// </summary>
        private BruteForceProtectionErrorType? bruteForceErrorType;

        private const string fieldNameLogonFailureReason = "LogonFailureReason";
        private ADSILogonFailureReason? logonFailureReason;


        public CreateAuthSessionFailedException(
            string message, string details, BruteForceProtectionErrorType bruteForceErrorType)
            : this(message, details)
        {
            this.bruteForceErrorType = bruteForceErrorType;
            logonFailureReason = null;
        }

        public CreateAuthSessionFailedException(
            string message, string details, ADSILogonFailureReason logonFailureReason)
            : this(message, details)
        {
            this.logonFailureReason = logonFailureReason;
            bruteForceErrorType = null;
        }


        public CreateAuthSessionFailedException(string message, string details)
            : base(message)
        {
            this.details = details;
        }


        /// <summary>
        /// The nullable fields are written as they are, so a missing cause is stored as null.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Base data is written first, so the message and stack trace are kept alongside the
            // added fields.
            base.GetObjectData(info, context);
            info.AddValue(fieldNameDetails, details);
            info.AddValue(fieldNameBruteForceErrorType, bruteForceErrorType);
            info.AddValue(fieldNameLogonFailureReason, logonFailureReason);
        }


        public string Details => details;

        public BruteForceProtectionErrorType? BruteForceErrorType => bruteForceErrorType;

        public ADSILogonFailureReason? LogonFailureReason => logonFailureReason;
    }
}

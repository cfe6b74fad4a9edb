/*
 * Defines where a protectable operation failed, and an exception that carries that source, an
 * optional details string and an integer error type alongside the usual message and inner
 * exception. The constructor overloads cover each combination. Values not passed keep their
 * defaults: null details, error type 0, and source 0, which is Captcha. GetObjectData writes the
 * three extra values under fixed names, and the serialization constructor reads them back. A
 * missing Details or ErrorType is treated as null or 0, but ErrorSource is required.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    /// <summary>
    /// Deserialization reads ErrorSource back with GetInt32 and casts it, so it relies on these
    /// numeric values.
    /// </summary>
    public enum ProtectableOperationErrorSource
    {
        /// <summary>The error is from captcha.</summary>
        Captcha = 0,
        /// <summary>The error is from secret question answer.</summary>
        SecurityQuestionAnswer = 1,
        /// <summary>The error is from the operation.</summary>
        Operation = 2
    }

    /// <summary>
    /// Exceprion for error that can cause activation of brute-force protection.
    /// </summary>
    [Serializable()]
    public class ProtectableOperationFailedException : Exception
    {
        /// <summary>
        /// Extra text kept apart from Message; null unless a constructor with a details parameter
        /// set it.
        /// </summary>
        private string details;
        private ProtectableOperationErrorSource errorSource;
        /// <summary>
        /// A plain int with no range check; 0 when not given or when missing from serialized data.
        /// </summary>
        private int errorType;

        #region Constructor methods

        /// <summary>
        /// Leaves ErrorSource at Captcha, the enum's zero value.
        /// </summary>
        public ProtectableOperationFailedException()
        { }

        public ProtectableOperationFailedException(
            ProtectableOperationErrorSource errorSource)
        {
            this.errorSource = errorSource;
        }

        public ProtectableOperationFailedException(
            ProtectableOperationErrorSource errorSource,
            int errorType)
        {
            this.errorSource = errorSource;
            this.errorType = errorType;
        }

        public ProtectableOperationFailedException(
            string message,
            ProtectableOperationErrorSource errorSource)
            : base(message)
        {
            this.errorSource = errorSource;
        }

        public ProtectableOperationFailedException(
            string message,
            ProtectableOperationErrorSource errorSource,
            int errorType)
            : base(message)
        {
            this.errorSource = errorSource;
            this.errorType = errorType;
        }

        public ProtectableOperationFailedException(
            string message,
            string details,
            ProtectableOperationErrorSource errorSource)
            : base(message)
        {
            this.details = details;
            this.errorSource = errorSource;
        }

        public ProtectableOperationFailedException(
            string message,
            string details,
            ProtectableOperationErrorSource errorSource,
            int errorType)
            : base(message)
        {
            this.details = details;
            this.errorSource = errorSource;
            this.errorType = errorType;
        }

        public ProtectableOperationFailedException(
            string message,
            Exception innerException,
            ProtectableOperationErrorSource errorSource)
            : base(message, innerException)
        {
            this.errorSource = errorSource;
        }

        public ProtectableOperationFailedException(
            string message,
            Exception innerException,
            ProtectableOperationErrorSource errorSource,
            int errorType)
            : base(message, innerException)
        {
            this.errorSource = errorSource;
            this.errorType = errorType;
        }

        public ProtectableOperationFailedException(
            string message,
            string details,
            Exception innerException,
            ProtectableOperationErrorSource errorSource) :
            base(message, innerException)
        {
            this.details = details;
            this.errorSource = errorSource;
        }

        public ProtectableOperationFailedException(
            string message,
            string details,
            Exception innerException,
            ProtectableOperationErrorSource errorSource,
            int errorType) :
            base(message, innerException)
        {
            this.details = details;
            this.errorSource = errorSource;
            this.errorType = errorType;
        }

        /// <summary>
        /// Serialization constructor. The base constructor restores the message and inner exception
        /// first, then this one restores the three extra fields.
        /// </summary>
        protected ProtectableOperationFailedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // These names must match those written in GetObjectData.
            const string fieldNameDetails = "Details";
            const string fieldNameErrorSource = "ErrorSource";
            const string fieldNameErrorType = "ErrorType";

            // Details and ErrorType entries may be absent. GetValue and GetInt32 throw
            // SerializationException for a missing name, which is mapped here to null and 0.
            try
            {
                details = (string)info.GetValue(fieldNameDetails, typeof(string));
            }
            catch (SerializationException)
            {
                details = null;
            }

            try
            {
                errorType = info.GetInt32(fieldNameErrorType);
            }
            catch (SerializationException)
            {
                errorType = 0;
            }

            // ErrorSource has no fallback: if it is absent, the SerializationException escapes and
            // deserialization fails.
            errorSource = (ProtectableOperationErrorSource)info.GetInt32(fieldNameErrorSource);
        }
        #endregion

        /// <summary>
        /// Writes the base exception's data, then the three extra values under the names the
        /// serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);

            const string fieldNameDetails = "Details";
            const string fieldNameErrorSource = "ErrorSource";
            const string fieldNameErrorType = "ErrorType";

            info.AddValue(fieldNameDetails, details);
            // The enum is written as its boxed value and read back with GetInt32.
            info.AddValue(fieldNameErrorSource, errorSource);
            info.AddValue(fieldNameErrorType, errorType);
        }

        public string Details
        {
            get { return details; }
        }

        public ProtectableOperationErrorSource ErrorSource
        {
            get { return errorSource; }
        }

        public int ErrorType
        {
            get { return errorType; }
        }
    }
}

/*
 * Exception that carries an HTTP status, an optional details string and an optional data object,
 * which the Web API exception filter copies into the error response. Constructors without a status
 * default to 500. Binary serialization always stores the status, stores the details only when
 * non-null, and stores the data together with its runtime type so the deserializing constructor
 * can read it back as that type. Missing entries come back as null.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.Utils.Http
{
    [Serializable]
    public class WebApiException : Exception
    {
        /// <summary>
        /// Defaults to InternalServerError when a constructor that takes no status is used.
        /// </summary>
        private HttpStatusCode status;

        private string details;

        private object additionalData;

        private const string statusFieldName = "status";

        private const string detailsFieldName = "details";

        private const string additionalDataFieldName = "additionalData";

        /// <summary>
        /// Holds the runtime Type of additionalData, because SerializationInfo.GetValue must be
        /// told which type to read.
        /// </summary>
        private const string additionalDataTypeFieldName = "additionalDataType";

        public WebApiException()
            : this(null)
        {
        }

        public WebApiException(string message)
            : this(message, null)
        {
        }

        public WebApiException(string message, Exception innerException)
            : base(message, innerException)
        {
            this.status = HttpStatusCode.InternalServerError;
        }

        public WebApiException(string message, HttpStatusCode status)
            : this(message, status, null)
        {
        }

        public WebApiException(string message, HttpStatusCode status, string details)
            : this(message, status, details, null)
        {
            this.status = status;
            this.details = details;
            this.additionalData = null;
        }

        public WebApiException(string message, HttpStatusCode status, string details, object additionalData)
            : base(message)
        {
            this.status = status;
            this.details = details;
            this.additionalData = additionalData;
        }

        protected WebApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // GetObjectData always writes the status, so no fallback is given for it.
            status = (HttpStatusCode) info.GetInt32(statusFieldName);

            // GetObjectData omits details when they are null, so a missing entry raises
            // SerializationException, which is caught here to restore null.
            try
            {
                details = info.GetString(detailsFieldName);
            }
            catch (SerializationException)
            {
                details = null;
            }

            try
            {
                // The type entry is read first because it decides how the data entry is
                // deserialized; if either entry is missing, the data stays null.
                Type additionalDataType = (Type) info.GetValue(
                    additionalDataTypeFieldName, typeof(Type));

                additionalData = info.GetValue(additionalDataFieldName, additionalDataType);
            }
            catch (SerializationException)
            {
                additionalData = null;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);

            info.AddValue(statusFieldName, status);

            if (details != null)
            {
                info.AddValue(detailsFieldName, details);
            }

            if (additionalData != null)
            {
                info.AddValue(additionalDataTypeFieldName, additionalData.GetType());
                info.AddValue(additionalDataFieldName, additionalData);
            }
        }

        public HttpStatusCode Status
        {
            get { return status; }
        }

        public string Details
        {
            get { return details; }
        }

        public object AdditionalData
        {
            get { return additionalData; }
        }
    }
}

/*
 * An exception for Microsoft 365 operations that carries an M365ErrorCode along with its message,
 * defaulting to General in the message constructors. The code survives serialization:
 * GetObjectData writes it under the "code" key, and the serialization constructor reads it back.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [Serializable]
    public class M365Exception : Exception
    {
        private const string codeKey = "code";
        private readonly M365ErrorCode code;

        /// <summary>
        /// Leaves the code at the enum's default (zero) value rather than setting General
        /// explicitly.
        /// </summary>
        public M365Exception()
        {
        }

        public M365Exception(string message, M365ErrorCode code = M365ErrorCode.General)
            : base(message)
        {
            this.code = code;
        }

        public M365Exception(string message, Exception innerException, M365ErrorCode code = M365ErrorCode.General)
            : base(message, innerException)
        {
            this.code = code;
        }

        protected M365Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ExceptionHelper.ThrowIfNull(info, "info");
            try
            {
                // GetInt32 throws SerializationException when the key is missing, as with data
                // written without a code; that case falls back to General.
                this.code = (M365ErrorCode)info.GetInt32(codeKey);
            }
            catch (SerializationException)
            {
                this.code = M365ErrorCode.General;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ExceptionHelper.ThrowIfNull(info, "info");
            base.GetObjectData(info, context);
            info.AddValue(codeKey, this.code);
        }

        public M365ErrorCode Code
        {
            get { return this.code; }
        }
    }
}

/*
 * Turns an SPML response whose status is a failure into an exception. The message is built from a
 * per-error-code description followed by the response's own error messages, and HResult maps the
 * error code to a COM HRESULT. Both lookup tables are static: each is built once on first use and
 * shared by every instance. The response travels with the exception, including through binary
 * serialization, where it is stored under a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
    /// <summary>
    /// The exception that is thrown when a general SPML error occurs; that is 
    /// when a response returned from a service contains a general
    /// error code value and one or more error messages.
    /// </summary>
    [Serializable]
    public class Spml2ResponseException : Spml2Exception
    {
        /// <summary>
        /// Separate lock objects let the two maps be built independently without blocking each
        /// other.
        /// </summary>
        private static readonly object errorCodeToErrorCodeDescriptionMapSync = new object();
        private static readonly object errorCodeToComHresultMapSync = new object();

        /// <summary>
        /// The failing response, which supplies the error code and messages used for both the
        /// message text and HResult.
        /// </summary>
        private Response response;
        /// <summary>
        /// GetObjectData writes under this key and the serialization constructor reads it back, so
        /// both must use the same key.
        /// </summary>
        private const string responseSerializationName = "Response";
        private static IDictionary<ErrorCode, string> errorCodeToErrorCodeDescriptionMap;
        private static IDictionary<ErrorCode, int> errorCodeToComHresultMap;


        public Spml2ResponseException(Response response)
            : base(BuildErrorMessage(response))
        {
            this.response = response;
        }

        public Spml2ResponseException(Response response, Exception innerException)
            : base(BuildErrorMessage(response), innerException)
        {
            this.response = response;
        }

        /// <summary>
        /// Restores the response that GetObjectData saved under the shared key after the base
        /// exception state is rebuilt.
        /// </summary>
        protected Spml2ResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            response = (Response)info.GetValue(responseSerializationName, typeof(Response));
        }

        /// <summary>
        /// Returns the HRESULT mapped from the response's error code. Codes without an entry, such
        /// as ErrorCode.None, fall back to the base exception's HResult.
        /// </summary>
        public int HResult
        {
            get
            {
                if (ErrorCodeToComHresultMap.ContainsKey(response.ErrorCode))
                {
                    return ErrorCodeToComHresultMap[response.ErrorCode];
                }
                return base.HResult;
            }
        }

        public Response Response
        {
            get { return response; }
        }

        /// <summary>
        /// Double-checked lazy build. The outer null test skips the lock once the map exists, and
        /// the inner test keeps a thread that waited on the lock from building it a second time.
        /// </summary>
        private static IDictionary<ErrorCode, string> ErrorCodeToErrorCodeDescriptionMap
        {
            get
            {
                if (errorCodeToErrorCodeDescriptionMap == null)
                {
                    lock (errorCodeToErrorCodeDescriptionMapSync)
                    {
                        if (errorCodeToErrorCodeDescriptionMap == null)
                        {
                            errorCodeToErrorCodeDescriptionMap = BuildErrorCodeToErrorCodeDescriptionMap();
                        }
                    }
                }
                return errorCodeToErrorCodeDescriptionMap;
            }
        }

        /// <summary>
        /// Built the same way as the description map, but guarded by its own lock object.
        /// </summary>
        private static IDictionary<ErrorCode, int> ErrorCodeToComHresultMap
        {
            get
            {
                if (errorCodeToComHresultMap == null)
                {
                    lock (errorCodeToComHresultMapSync)
                    {
                        if (errorCodeToComHresultMap == null)
                        {
                            errorCodeToComHresultMap = BuildErrorCodeToComHresultMap();
                        }
                    }
                }
                return errorCodeToComHresultMap;
            }
        }

        /// <summary>
        /// Adds the response after the base fields, so a deserialized copy of the exception still
        /// carries it.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);
            info.AddValue(responseSerializationName, response);
        }

        /// <summary>
        /// Covers every ErrorCode except None, so a response with no error code adds no description
        /// to the message.
        /// </summary>
        private static IDictionary<ErrorCode, string> BuildErrorCodeToErrorCodeDescriptionMap()
        {
            Dictionary<ErrorCode, string> map = new Dictionary<ErrorCode, string>();
            map.Add(ErrorCode.AlreadyExists, ErrorCodeStrings.AlreadyExists);
            map.Add(ErrorCode.ContainerNotEmpty, ErrorCodeStrings.ContainerNotEmpty);
            map.Add(ErrorCode.CustomError, ErrorCodeStrings.CustomError);
            map.Add(ErrorCode.InvalidContainment, ErrorCodeStrings.InvalidContainment);
            map.Add(ErrorCode.InvalidIdentifier, ErrorCodeStrings.InvalidIdentifier);
            map.Add(ErrorCode.MalformedRequest, ErrorCodeStrings.MalformedRequest);
            map.Add(ErrorCode.NoSuchIdentifier, ErrorCodeStrings.NoSuchIdentifier);
            map.Add(ErrorCode.NoSuchRequest, ErrorCodeStrings.NoSuchRequest);
            map.Add(ErrorCode.ResultSetToLarge, ErrorCodeStrings.ResultSetToLarge);
            map.Add(ErrorCode.UnsupportedExecutionMode, ErrorCodeStrings.UnsupportedExecutionMode);
            map.Add(ErrorCode.UnsupportedIdentifierType, ErrorCodeStrings.UnsupportedIdentifierType);
            map.Add(ErrorCode.UnsupportedOperation, ErrorCodeStrings.UnsupportedOperation);
            map.Add(ErrorCode.UnsupportedProfile, ErrorCodeStrings.UnsupportedProfile);
            map.Add(ErrorCode.UnsupportedSelectionType, ErrorCodeStrings.UnsupportedSelectionType);

            return map;
        }

        /// <summary>
        /// Win32, RPC and directory-service error numbers are each converted by the matching
        /// ComHresult helper, while UnsupportedExecutionMode uses a literal HRESULT. The unchecked
        /// cast keeps that high-bit value as a negative int.
        /// </summary>
        private static IDictionary<ErrorCode, int> BuildErrorCodeToComHresultMap()
        {
            Dictionary<ErrorCode, int> map = new Dictionary<ErrorCode, int>();
            map.Add(ErrorCode.AlreadyExists, ComHresult.FromWin32Error(WinError.ERROR_OBJECT_ALREADY_EXISTS));
            map.Add(ErrorCode.ContainerNotEmpty, ComHresult.FromWin32Error(WinError.ERROR_DIR_NOT_EMPTY));
            map.Add(ErrorCode.CustomError, ComHresult.FromWin32Error(WinError.ERROR_SERVICE_SPECIFIC_ERROR));
            map.Add(ErrorCode.InvalidContainment, ComHresult.FromWin32Error(WinError.ERROR_INVALID_DATA));
            map.Add(ErrorCode.InvalidIdentifier, ComHresult.FromRpcError(WinError.RPC_S_INVALID_STRING_UUID));
            map.Add(ErrorCode.MalformedRequest, ComHresult.FromWin32Error(WinError.ERROR_BAD_NET_RESP));
            map.Add(ErrorCode.NoSuchIdentifier, ComHresult.FromWin32Error(WinError.ERROR_OBJECT_NOT_FOUND));
            map.Add(ErrorCode.NoSuchRequest, ComHresult.FromDirectoryServiceError(WinError.ERROR_DS_NO_SUCH_OBJECT));
            map.Add(ErrorCode.ResultSetToLarge, ComHresult.FromDirectoryServiceError(WinError.ERROR_DS_OBJECT_RESULTS_TOO_LARGE));
            map.Add(ErrorCode.UnsupportedExecutionMode, unchecked((int)0x8000FFFF));
            map.Add(ErrorCode.UnsupportedIdentifierType, ComHresult.FromRpcError(WinError.RPC_S_UNSUPPORTED_TYPE));
            map.Add(ErrorCode.UnsupportedOperation, ComHresult.FromWin32Error(WinError.ERROR_NOT_SUPPORTED));
            map.Add(ErrorCode.UnsupportedProfile, ComHresult.FromWin32Error(WinError.ERROR_PROFILE_NOT_FOUND));
            map.Add(ErrorCode.UnsupportedSelectionType, ComHresult.FromDirectoryServiceError(WinError.ERROR_DS_FILTER_UNKNOWN));

            return map;
        }

        /// <summary>
        /// For example, a code whose description is D, with messages "User not found", "" and
        /// "Retry later.", yields "D User not found. Retry later.". Empty or null messages are
        /// skipped and a period is added only when missing. With no description and no messages the
        /// result is an empty string.
        /// </summary>
        private static string BuildErrorMessage(Response response)
        {
            StringBuilder messageBuilder = new StringBuilder();

            if (ErrorCodeToErrorCodeDescriptionMap.ContainsKey(response.ErrorCode))
            {
                messageBuilder.Append(ErrorCodeToErrorCodeDescriptionMap[response.ErrorCode]);
            }

            if (response.ErrorMessages != null && response.ErrorMessages.Count != 0)
            {
                foreach (string errorMessage in response.ErrorMessages)
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // A space is written only after something else, so the text never starts
                        // with a space even when no description was found.
                        if (messageBuilder.Length > 0)
                        {
                            messageBuilder.Append(" ");
                        }
                        messageBuilder.Append(errorMessage);
                        if (errorMessage[errorMessage.Length - 1] != '.')
                        {
                            messageBuilder.Append(".");
                        }
                    }
                }
            }

            return messageBuilder.ToString();
        }
    }
}

namespace Daldalio.Adaxes.PowerShellModule.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Security.Authentication;
    using System.Text;

    /// <summary>
    /// A utility class for building <see cref="ErrorRecord"/>.
    /// </summary>
    internal static class ErrorRecordBuilder
    {
        private static Dictionary<Type, ErrorCategory> exceptionType2ErrorCategoryMap;

        private static Dictionary<Type, ErrorCategory> ExceptionType2ErrorCategoryMap
        {
            get
            {
                if (exceptionType2ErrorCategoryMap == null)
                {
                    Dictionary<Type, ErrorCategory> map = BuildExceptionType2ErrorCategoryMap();
                    // CompareExchange publishes only the first map built, so threads racing here
                    // may each build a map but all of them use the same one.
                    System.Threading.Interlocked.CompareExchange(ref exceptionType2ErrorCategoryMap, map, null);
                }

                return exceptionType2ErrorCategoryMap;
            }
        }

        /// <summary>
        /// Builds the specified error record.
        /// </summary>
        /// <param name="exception">An exception whose details represented by the errorRecord.</param>
        /// <param name="objectType">CommandType that throws exception.</param>
        /// <param name="methodName">Name of the method which throws exception.</param>
        /// <returns>A new instance of <see cref="ErrorRecord"/> initialized with the specified data.</returns>
        public static ErrorRecord Build(Exception exception, Type objectType, string methodName)
        {
            return Build(exception, objectType, methodName, null);
        }

        /// <summary>
        /// Builds the specified error record.
        /// </summary>
        /// <param name="exception">An exception whose details represented by the errorRecord.</param>
        /// <param name="objectType">CommandType that throws exception.</param>
        /// <param name="methodName">Name of the method which throws exception.</param>
        /// <param name="errorIdExtraInfo">Extra information about error that will be appended to the error ID.</param>
        /// <returns>A new instance of <see cref="ErrorRecord"/> initialized with the specified data.</returns>
        public static ErrorRecord Build(Exception exception, Type objectType, string methodName, string errorIdExtraInfo)
        {
            return Build(exception, objectType, methodName, errorIdExtraInfo, GetErrorCategory(exception), null);
        }

        /// <summary>
        /// Builds the specified error record.
        /// </summary>
        /// <param name="exception">An exception whose details represented by the errorRecord.</param>
        /// <param name="objectType">CommandType that throws exception.</param>
        /// <param name="methodName">Name of the method which throws exception.</param>
        /// <param name="errorIdExtraInfo">Extra information about error that will be appended to the error ID.</param>
        /// <param name="errorCategory">The error category of the error.</param>
        /// <param name="targetObject">Target object which is cous the error.</param>
        /// <returns>A new instance of <see cref="ErrorRecord"/> initialized with the specified data.</returns>
        public static ErrorRecord Build(Exception exception, Type objectType, string methodName, string errorIdExtraInfo, ErrorCategory errorCategory, object targetObject)
        {
            string typeName = objectType.FullName;
            // The capacity matches the final length: type name, ':', method name, and ':' plus the
            // extra info when given. Replacing '.' with ':' keeps the length unchanged.
            StringBuilder errorIdBuilder = new StringBuilder(typeName.Length + 1 + methodName.Length + (errorIdExtraInfo != null ? errorIdExtraInfo.Length + 1 : 0));
            // A type "A.B.C" with method "M" and extra info "x" gives the ID "A:B:C:M:x".
            errorIdBuilder.Append(typeName.Replace('.', ':'));
            errorIdBuilder.Append(':');
            errorIdBuilder.Append(methodName);
            if (errorIdExtraInfo != null)
            {
                errorIdBuilder.Append(':');
                errorIdBuilder.Append(errorIdExtraInfo);
            }

            ErrorRecord errorRecord =
                new ErrorRecord(exception, errorIdBuilder.ToString(), errorCategory, targetObject);
            return errorRecord;
        }

        /// <summary>
        /// Determines suitable error category.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>Error category for the exception.</returns>
        public static ErrorCategory GetErrorCategory(Exception exception)
        {
            ErrorCategory category;
            // The lookup uses the exact runtime type, so a subclass of a mapped exception that is
            // not listed itself falls back to NotSpecified.
            if (!ExceptionType2ErrorCategoryMap.TryGetValue(exception.GetType(), out category))
            {
                category = ErrorCategory.NotSpecified;
            }

            return category;
        }

        private static Dictionary<Type, ErrorCategory> BuildExceptionType2ErrorCategoryMap()
        {
            // Derived types such as ArgumentNullException are listed one by one because the lookup
            // does not follow inheritance.
            return new Dictionary<Type, ErrorCategory>
            {
                { typeof(ArgumentException), ErrorCategory.InvalidArgument },
                { typeof(ArgumentNullException), ErrorCategory.InvalidArgument },
                { typeof(ArgumentOutOfRangeException), ErrorCategory.InvalidArgument },
                { typeof(AuthenticationException), ErrorCategory.SecurityError },
                { typeof(UnauthorizedAccessException), ErrorCategory.PermissionDenied },
                { typeof(NotSupportedException), ErrorCategory.InvalidOperation },
                { typeof(NotImplementedException), ErrorCategory.NotImplemented },
                { typeof(TimeoutException), ErrorCategory.OperationTimeout },
                { typeof(FormatException), ErrorCategory.InvalidType },
                { typeof(UriFormatException), ErrorCategory.InvalidType },
            };
        }
    }
}

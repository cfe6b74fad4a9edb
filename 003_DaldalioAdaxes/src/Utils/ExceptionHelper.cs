/*
 * Shared argument and state guards that throw standard exceptions with localized messages, plus
 * message formatting and HRESULT extraction. The null and empty guards use
 * CallerArgumentExpression, so when callers omit the name, the reported parameter name is the
 * argument's source text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Example: ThrowIfNull(options) reports "options" as the parameter name with no name
        /// passed.
        /// </summary>
        public static void ThrowIfNull<T>(T value, [CallerArgumentExpression(nameof(value))] string valueName = null)
           where T : class
        {
            if (value == null)
                throw new ArgumentNullException(valueName);
        }

        /// <summary>
        /// Declared as an extension method, so it can be called as value.ThrowIfNullOrEmpty(); null
        /// and empty input throw different exception types.
        /// </summary>
        public static void ThrowIfNullOrEmpty(this string value, [CallerArgumentExpression(nameof(value))] string valueName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(valueName);
            }

            if (value.Length == 0)
            {
                throw new ArgumentException(Strings.ErrorParamStringCannotBeEmpty, valueName);
            }
        }

        public static void ThrowIfNullOrEmpty<T>(ICollection<T> value, [CallerArgumentExpression(nameof(value))] string valueName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(valueName);
            }

            if (value.Count == 0)
            {
                throw new ArgumentException(Strings.ErrorParamCollectionCannotBeEmpty, valueName);
            }
        }

        public static void ThrowIfNullOrEmpty<T1, T2>(IDictionary<T1, T2> value, [CallerArgumentExpression(nameof(value))] string valueName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(valueName);
            }

            if (value.Count == 0)
            {
                throw new ArgumentException(Strings.ErrorParamCollectionCannotBeEmpty, valueName);
            }
        }

        /// <summary>
        /// Uses the member's name in the message when one is given, otherwise a generic localized
        /// message.
        /// </summary>
        public static void ThrowIfObjectDisposed(bool disposed, MemberInfo type)
        {
            if (disposed)
            {
                if (type != null)
                {
                    throw new ObjectDisposedException(type.Name);
                }
                else
                {
                    throw new ObjectDisposedException(Strings.ErrorObjectDisposed);
                }
            }
        }

        public static void ThrowIfValueNotInEnum(Type enumType, object value)
        {
            // Enum.IsDefined checks for a declared value, so combined flag values that are not
            // declared themselves are rejected.
            if (!Enum.IsDefined(enumType, value))
            {
                string message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorInvalidEnumValueTemplate, value, enumType);
                throw new InvalidEnumArgumentException(message);
            }
        }

        /// <summary>
        /// Null passes only when the value is optional; a required null fails the type test and
        /// throws.
        /// </summary>
        public static void ThrowIfNotTypeOf<T>(object value, bool isRequired)
        {
            if (value == null && !isRequired)
            {
                return;
            }

            if (value is T)
            {
                return;
            }

            throw new ParameterTypeExceptionBuilder(typeof(T)).CreateException();
        }

        /// <summary>
        /// Accepts either a string or a T, so callers can take a value or its text form; the
        /// exception names both allowed types.
        /// </summary>
        public static void ThrowIfNotStringAndNotTypeOf<T>(object value, bool isRequired)
        {
            if (value == null && !isRequired)
            {
                return;
            }

            if ((value is string) || (value is T))
            {
                return;
            }

            throw new ParameterTypeExceptionBuilder(typeof(string), typeof(T)).CreateException();
        }

        public static string FormatMessage(string format, params object[] args)
        {
            // An empty or null format is rejected before formatting; the arguments are formatted
            // with the current culture.
            ExceptionHelper.ThrowIfNullOrEmpty(format, "format");
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        public static int ExtractHResult(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // ExternalException, which COMException derives from, carries the code in ErrorCode,
            // so it is read directly.
            ExternalException externalEx = exception as ExternalException;
            if (externalEx != null)
            {
                return externalEx.ErrorCode;
            }

            // This code is written in advance of .NET Framework supporting HResult property
            // for all exceptions.
            PropertyInfo pi = exception.GetType().GetProperty("HResult", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            if (pi != null)
            {
                try
                {
                    // The reflected getter can throw; that failure is wrapped in
                    // TargetInvocationException and falls through to the generic code.
                    return (int)pi.GetValue(exception, null);
                }
                catch (TargetInvocationException)
                {
                    // No need to process it, generic error code will be returned.
                }
            }

            return unchecked((int)0x80004005); // E_FAIL
        }
    }
}

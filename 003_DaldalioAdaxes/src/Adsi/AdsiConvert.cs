using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.DirectoryServices.Protocols;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	public static class AdsiConvert
	{
		private const int E_ADS_BAD_PARAMETER = -2147463160;

		#region ToArray / ToObject

		/// <summary>
		/// Converts the specified object to the array of the specified generic type.
		/// </summary>
		/// <param name="source">The object to convert.</param>
		/// <typeparam name="T">The type of the array items.</typeparam>
		/// <returns>The array of type <typeparamref name="T"/> if conversion has succeeded. If the specified object is <see langword="null" />, <see langword="null" /> is returned.</returns>
		/// <exception cref="DirectoryComException" accessor="get">The source object is not an array.</exception>
		/// <exception cref="DirectoryComException" accessor="get">At least one item of the source array is not of type <typeparamref name="T"/>.</exception>
		public static T[] ToArray<T>(object source)
		{
			// A null source maps to null rather than an exception, so a missing directory value
			// passes through unchanged.
			if (source == null)
				return null;

			// Only object[] is accepted, because that is the shape COM hands back for multi-valued
			// properties; a typed array such as string[] is rejected here.
			object[] array = source as object[];
			if (array == null)
				throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();

			try
			{
				// Each item is cast one by one, so a single item of the wrong type fails the whole
				// conversion and no partial array is returned.
				return ((T[])(Array.ConvertAll<object, T>(array, delegate(object input) { return (T)input; })));
			}
			catch (InvalidCastException)
			{
				// The cast failure is rethrown as a directory error with the bad-parameter
				// HRESULT, so callers see a COM-style error instead of InvalidCastException.
				throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorArrayItemMustBeTypeTemplate, typeof(T)), E_ADS_BAD_PARAMETER);
			}
		}
		
		/// <summary>
		/// Converts the specified array to an object.
		/// </summary>
		/// <param name="source">The array to convert.</param>
		/// <returns>The object that wraps the source array, or <see langword="null" /> if the source array is <see langword="null" />.</returns>
		public static object ToObject<T>(T[] source)
		{
			if (source == null)
				return null;
			
			// The items are copied into a new object[] because COM expects a variant array of
			// objects, not a typed array.
			object[] result = new object[source.Length];
			source.CopyTo(result, 0);

			return result;
		}

		#endregion
		
		#region DateTime conversion

		/// <summary>
		/// Converts the <see cref="IADsLargeInteger" /> object to the <see cref="DateTime" /> object.
		/// </summary>
		/// <param name="source">The <see cref="IADsLargeInteger" /> object to convert.</param>
		/// <returns>The <see cref="DateTime" /> object that represents the value of the specified large integer object converted to local time.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source" /> value is <see cref="AdsLargeInteger.Unspecified" /> or <see cref="AdsLargeInteger.Never" />.</exception>
		public static DateTime ToDateTime(IADsLargeInteger source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// The Unspecified and Never sentinel values have no calendar meaning and are rejected
			// before FromFileTime is reached.
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			// FromFileTime reads 100-nanosecond ticks since 1601 UTC and returns local time;
			// ToDateTimeUtc below uses the same input but keeps UTC.
			return DateTime.FromFileTime(AdsLargeInteger.ToInt64(source));
		}

		/// <summary>
		/// Converts the <see cref="Int64" /> object to the <see cref="DateTime" /> object.
		/// </summary>
		/// <param name="source">The <see cref="Int64" /> object to convert.</param>
		/// <returns>The <see cref="DateTime" /> object that represents the value of the specified large integer object converted to local time.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source" /> value is <see cref="AdsLargeInteger.Unspecified" /> or <see cref="AdsLargeInteger.Never" />.</exception>
		public static DateTime ToDateTime(long source)
		{
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			return DateTime.FromFileTime(source);
		}

		/// <summary>
		/// Converts the <see cref="IADsLargeInteger" /> object to the <see cref="DateTime" /> object.
		/// </summary>
		/// <param name="source">The <see cref="IADsLargeInteger" /> object to convert.</param>
		/// <returns>The <see cref="DateTime" /> object that represents the value of the specified large integer object converted to coordinated universal time (UTC).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source" /> value is <see cref="AdsLargeInteger.Unspecified" /> or <see cref="AdsLargeInteger.Never" />.</exception>
		public static DateTime ToDateTimeUtc(IADsLargeInteger source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			return DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(source));
		}

		/// <summary>
		/// Converts the <see cref="Int64" /> object to the <see cref="DateTime" /> object.
		/// </summary>
		/// <param name="source">The <see cref="Int64" /> object to convert.</param>
		/// <returns>The <see cref="DateTime" /> object that represents the value of the specified large integer object converted to coordinated universal time (UTC).</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source" /> value is <see cref="AdsLargeInteger.Unspecified" /> or <see cref="AdsLargeInteger.Never" />.</exception>
		public static DateTime ToDateTimeUtc(long source)
		{
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			return DateTime.FromFileTimeUtc(source);
		}

		/// <summary>
		/// Converts the <see cref="DateTime" /> object to the <see cref="IADsLargeInteger" /> object.
		/// </summary>
		/// <param name="dateTime">The <see cref="DateTime" /> object to convert.</param>
		/// <returns>The <see cref="IADsLargeInteger" /> object.</returns>
		public static IADsLargeInteger ToAdsLargeInteger(DateTime dateTime)
		{
			// ToFileTime treats an Unspecified-kind DateTime as local time, so a UTC value must
			// carry Kind Utc to convert correctly.
			return new AdsLargeInteger(dateTime.ToFileTime());
		}

		#endregion
		
		#region SecureString conversions

		public static SecureString ConvertToSecureString(string str)
		{
			if (str == null)
				return null;

			SecureString result = new SecureString();
			foreach (char c in str)
			{
				result.AppendChar(c);
			}
			return result;
		}

		public static string ConvertToString(SecureString secureString)
		{
			if (secureString == null)
				return null;

			// The password is copied into an unmanaged BSTR only briefly, and the finally block
			// zeroes it before freeing it.
			IntPtr ptr = Marshal.SecureStringToBSTR(secureString);
			try
			{
				// The returned managed string stays in memory as plain text until it is garbage
				// collected.
				return Marshal.PtrToStringUni(ptr);
			}
			finally
			{
				Marshal.ZeroFreeBSTR(ptr);
			}
		}
		
		public static byte[] ConvertPasswordToUnicodePwd(SecureString password)
		{
            if (password == null)
				throw new ArgumentNullException("password");
			return ConvertPasswordToUnicodePwd(ConvertToString(password));
		}

		public static byte[] ConvertPasswordToUnicodePwd(string password)
		{
			// The value is wrapped in double quotes and encoded as UTF-16LE. For example, the
			// password ab becomes 8 bytes: quote, a, b, quote, two bytes each.
			return Encoding.Unicode.GetBytes("\"" + password + "\"");
		}

		public static string ConvertPasswordFromUnicodePwd(byte[] value)
		{
			string s = Encoding.Unicode.GetString(value);

			// Drops the first and last characters, the surrounding quotes. Input shorter than 2
			// characters makes Substring throw.
			return s.Substring(1, s.Length - 2); // trim '"'
		}
		
		#endregion
	}
}

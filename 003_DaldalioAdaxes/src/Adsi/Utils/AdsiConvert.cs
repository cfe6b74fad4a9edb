using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using DirectoryGroupScope = Daldalio.Adaxes.Models.DirectoryGroupScope;
using ColumnsDto = Daldalio.Adaxes.Models.Common.ColumnsDto;
using SortByDto = Daldalio.Adaxes.Models.Common.SortByDto;
using SortDirection = Daldalio.Adaxes.Models.Common.SortDirection;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Converts COM data types to .Net
	/// </summary>
	public static class AdsiConvert
	{
		/// <summary>
		/// Converts an object to array.
		/// </summary>
		/// <typeparam name="T">Type of items of array.</typeparam>
		/// <param name="source">Source object;</param>
		/// <returns>Result array.</returns>
		public static T[] ToArray<T>(object source)
		{
			// Null passes through as null, while a non-array value throws. A typed array such as
			// string[] is not object[] and is also rejected.
			if (source == null)
				return null;

			object[] sourceArray = source as object[];
			if (sourceArray == null)
				throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();

			try
			{
				// An item that cannot be cast to T turns the whole call into a
				// DirectoryComException with the shown HRESULT instead of InvalidCastException.
				return Array.ConvertAll(sourceArray, input => (T)input);
			}
			catch (InvalidCastException)
			{
				throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorArrayItemMustBeTypeTemplate, typeof(T)), unchecked((int)0x80005008));
			}
		}

		/// <summary>
		/// Converts an array to object.
		/// </summary>
		/// <typeparam name="T">Type of items of array.</typeparam>
		/// <param name="source">Source array.</param>
		/// <returns>Result object.</returns>
		public static object ToObject<T>(T[] source)
		{
			if (source == null)
				return null;

			// Copied into object[] so COM clients receive a variant array rather than a typed
			// array.
			object[] array = new object[source.Length];
			source.CopyTo(array, 0);

			return array;
		}

		/// <summary>
		/// Converts the <see cref="IADsLargeInteger"/> to <see cref="DateTime"/>.
		/// </summary>
		/// <param name="source">The <see cref="IADsLargeInteger"/> to convert.  May not be null.</param>
		/// <returns>The converted <see cref="DateTime"/>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source"/> cannot be converted to a DateTime.</exception>
		public static DateTime ToDateTime(IADsLargeInteger source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// NOTE:  8-11-2007 Added Check for 0 value.  Per MS implementation (IADsLargeInteger 
			// is read-only, this value should never be sent. 
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			// FromFileTime gives local time; use ToDateTimeUtc for UTC.
			return DateTime.FromFileTime(AdsLargeInteger.ToInt64(source));
		}

		/// <summary>
		/// Converts the int64 to <see cref="DateTime"/>.
		/// </summary>
		/// <param name="source">The int64 to convert. </param>
		/// <returns>The converted <see cref="DateTime"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source"/> cannot be converted to a DateTime.</exception>
		public static DateTime ToDateTime(long source)
		{
			// NOTE:  8-11-2007 Added Check for 0 value.  Per MS implementation (IADsLargeInteger 
			// is read-only, this value should never be sent. 
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			return DateTime.FromFileTime(source);
		}

		/// <summary>
		/// Converts the <see cref="IADsLargeInteger"/> to <see cref="DateTime"/> up to UTC.
		/// </summary>
		/// <param name="source">The <see cref="IADsLargeInteger"/> to convert.  May not be null.</param>
		/// <returns>The converted <see cref="DateTime"/>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source"/> cannot be converted to a UTC DateTime.</exception>
		public static DateTime ToDateTimeUtc(IADsLargeInteger source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// NOTE:  8-11-2007 Added Check for 0 value.  Per MS implementation (IADsLargeInteger 
			// is read-only, this value should never be sent. 
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			return DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(source));
		}

		/// <summary>
		/// Converts the int64 to <see cref="DateTime"/> up to UTC.
		/// </summary>
		/// <param name="source">The int64 to convert,</param>
		/// <returns>The converted <see cref="DateTime"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="source"/> cannot be converted to a UTC DateTime.</exception>
		public static DateTime ToDateTimeUtc(long source)
		{
			// NOTE:  8-11-2007 Added Check for 0 value.  Per MS implementation (IADsLargeInteger 
			// is read-only, this value should never be sent. 
			if (AdsLargeInteger.IsUnspecified(source) || AdsLargeInteger.IsNever(source))
				throw new ArgumentOutOfRangeException("source");

			return DateTime.FromFileTimeUtc(source);
		}

		/// <summary>
		/// Converts the <see cref="DateTime"/> to <see cref="IADsLargeInteger"/>.
		/// </summary>
		/// <param name="dateTime">The <see cref="DateTime"/> which needs to be converted into <see cref="IADsLargeInteger"/>.</param>
		/// <returns>The </returns>
		public static IADsLargeInteger ToAdsLargeInteger(DateTime dateTime)
		{
			// ToFileTime treats an Unspecified kind as local time, so the stored value depends on
			// the server time zone. Values before 1601 throw.
			return new AdsLargeInteger(dateTime.ToFileTime());
		}

		#region Password conversion

		/// <summary>
		/// Converts a standard .NET string into a <see cref="SecureString"/>.
		/// </summary>
		/// <param name="str">The source object.</param>
		/// <returns>An equalent <see cref="SecureString"/> object.</returns>
		public static SecureString ConvertToSecureString(string str)
		{
			if (str == null)
				return null;

			SecureString sec = new SecureString();
			foreach (char ch in str)
				sec.AppendChar(ch);

			return sec;
		}

		/// <summary>
		/// Converts a <see cref="SecureString"/> into a standard .NET string.
		/// </summary>
		/// <param name="secureString">The source object.</param>
		/// <returns>An equalent .NET string.</returns>
		public static string ConvertToString(SecureString secureString)
		{
			if (secureString == null)
				return null;

			// The plain password exists only in the unmanaged BSTR and in the returned managed
			// string. The BSTR is zeroed before it is freed, even if copying fails.
			IntPtr b = Marshal.SecureStringToBSTR(secureString);
			try
			{
				return Marshal.PtrToStringUni(b);
			}
			finally
			{
				Marshal.ZeroFreeBSTR(b);
			}
		}

		/// <summary>
		/// Converts password to the byte array to be passed to the AD COM infrastructure.
		/// </summary>
		/// <param name="password">Password in the plain text form.</param>
		/// <returns>Array containing password data. CAUTION: clean up this array as soon as possible!</returns>
		public static byte[] ConvertPasswordToUnicodePwd(SecureString password)
		{
			if (password == null)
				throw new ArgumentNullException("password");

			// The password passes through a managed string that cannot be wiped, and the returned
			// bytes hold it in clear text.
			return ConvertPasswordToUnicodePwd(ConvertToString(password));
		}

		/// <summary>
		/// Converts password to the byte array to be passed to AD COM infrastructure.
		/// </summary>
		/// <param name="password">Password in the passwor string form.</param>
		/// <returns>Array containing password data. CAUTION: clean up this array as soon as possible!</returns>
		public static byte[] ConvertPasswordToUnicodePwd(string password)
		{
			// expected by AD format: quote plus unicode password plus quote, byte array (sequence of 2-byte chars)
			return Encoding.Unicode.GetBytes("\"" + password + "\"");
		}

		/// <summary>
		/// Converts a byte array with a password in the <c>unicodePwd</c> format, usually used by AD, to a standard .NET string.
		/// </summary>
		/// <param name="value">The byte array with a value in the <c>unicodePwd</c> format.</param>
		/// <returns>A string containing a password.</returns>
		public static string ConvertPasswordFromUnicodePwd(byte[] value)
		{
			// Expects the format built above: strips the first and last char, which are the
			// quotes. Fewer than 2 chars throws, and a null array throws.
			string str = Encoding.Unicode.GetString(value);
			return str.Substring(1, str.Length - 2);
		}

		#endregion

		/// <summary>
		/// Extracts a group type from the group type value retrieved from the database.
		/// </summary>
		/// <param name="groupTypeValue">Group type value retrieved from the database.</param>
		/// <returns>Group type enum value.</returns>
		public static DirectoryGroupType ExtractGroupType(int groupTypeValue)
		{
			ADS_GROUP_TYPE_ENUM groupType = (ADS_GROUP_TYPE_ENUM)groupTypeValue;

			// Only the security-enabled bit decides the type; any value without it counts as
			// distribution.
			return ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
				? DirectoryGroupType.Security
				: DirectoryGroupType.Distribution;
		}

		/// <summary>
		/// Extracts a group scope from the group type value retrieved from the database.
		/// </summary>
		/// <param name="groupTypeValue">Group type value retrieved from the database.</param>
		/// <returns>Group scope enum value.</returns>
		public static DirectoryGroupScope ExtractGroupScope(int groupTypeValue)
		{
			ADS_GROUP_TYPE_ENUM groupType = (ADS_GROUP_TYPE_ENUM)groupTypeValue;

			// Local is also the fallback when no scope bit is set. When several bits are set, the
			// precedence is domain local, then global, then universal.
			DirectoryGroupScope scope = DirectoryGroupScope.Local;
			if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
				scope = DirectoryGroupScope.Local;
			else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
				scope = DirectoryGroupScope.Global;
			else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
				scope = DirectoryGroupScope.Universal;

			return scope;
		}

		/// <summary>
		/// Converts <see cref="SelectObjectParametersDto"/> object to <see cref="IAdmSelectObjectParameters"/>.
		/// </summary>
		/// <param name="parameters">A <see cref="SelectObjectParametersDto"/> object.</param>
		/// <returns>A <see cref="IAdmSelectObjectParameters"/> object.</returns>
		public static IAdmSelectObjectParameters FromDtoSelectObjectParameters(SelectObjectParametersDto parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			AdmSelectObjectParameters result = new AdmSelectObjectParameters();

			if (parameters.BaseObject != null)
			{
				var objReference = new AdmObjectReference();
				AdmObjectReferenceExtensions.FromDto(objReference, parameters.BaseObject);

				result.BaseObject = objReference;
			}

			var criteria = new Directory.Criteria.Criteria();
			if (parameters.Criteria != null)
				criteria.FromDto(parameters.Criteria);

			result.SetCriteria(criteria);

			// The DTO gives only one level or the full subtree; a base-only scope cannot be
			// expressed from it.
			result.Scope = parameters.DirectChildrenOnly ? ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL : ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			result.AllowMultipleSelection = parameters.AllowMultipleSelection;

			return result;
		}

		public static void FromDtoPredefinedObject(PredefinedDirectoryObjectDto dto, IAdmPredefinedObject result)
		{
			if (dto == null)
				throw new ArgumentNullException("dto");

			if (result == null)
				throw new ArgumentNullException("result");

			if (dto.ObjectReference != null)
			{
				var objectReference = new AdmObjectReference();
				AdmObjectReferenceExtensions.FromDto(objectReference, dto.ObjectReference);
				result.ObjectReference = objectReference;
			}
			else
			{
				// A DTO without a reference clears any reference the target already had.
				result.ObjectReference = null;
			}

			result.DisplayText = dto.DisplayText;
			result.UseByDefault = dto.UseByDefault;
		}

		public static byte[] ResizeImage(byte[] source, int width, int height)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (width <= 0)
				throw new ArgumentOutOfRangeException("width");

			if (height <= 0)
				throw new ArgumentOutOfRangeException("height");

			using (var stream = new MemoryStream(source))
			{
				try
				{
					using (var img = new Bitmap(stream))
					{
						// Images that already fit are returned as the original bytes, in their
						// original format. Only shrunk images become PNG.
						if (img.Width <= width && img.Height <= height)
							return source;

						// Uses the smaller of the two ratios so the aspect ratio is kept. For
						// example, 400x200 fit into 100x100 gives k=0.25, so the result is 100x50.
						var k = Math.Min((double)width / img.Width, (double)height / img.Height);

						// The cast truncates the size. A very thin image can come out 0 pixels
						// wide, which makes new Bitmap throw and the method return null.
						var w = (int)(img.Width * k);
						var h = (int)(img.Height * k);

						var s = new Rectangle(0, 0, img.Width, img.Height);
						var d = new Rectangle(0, 0, w, h);

						using (var dest = new Bitmap(w, h))
						using (var gp = Graphics.FromImage(dest))
						{
							gp.InterpolationMode = InterpolationMode.High;

							gp.DrawImage(img, d, s, GraphicsUnit.Pixel);

							using (var str = new MemoryStream())
							{
								dest.Save(str, ImageFormat.Png);
								return str.ToArray();
							}
						}
					}
				}
				catch (Exception)
				{
					// Data that is not an image, and any drawing error, both return null instead
					// of throwing.
					return null;
				}
			}
		}

		public static ColumnsDto ToDto(IAdmColumnSettings source, bool calculateHash)
		{
			ExceptionHelper.ThrowIfNull(source, "source");

			SortByDto sortByDto = null;
			// A sort or group value is only sent when its feature is enabled, even if a value is
			// stored.
			if (source.EnableSorting && !string.IsNullOrEmpty(source.SortBy))
			{
				sortByDto = new SortByDto(source.SortBy, source.SortDescending ? SortDirection.Desc : SortDirection.Asc);
			}

			string groupBy = null;
			if (source.EnableGrouping && !string.IsNullOrEmpty(source.GroupBy))
			{
				groupBy = source.GroupBy;
			}

			var result = new ColumnsDto(source.Columns, sortByDto, groupBy);
			if (calculateHash)
				result.TagHash = ColumnsDto.CalculateHash(result);
			return result;
		}
	}
}

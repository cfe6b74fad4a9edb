/*
 * Parses and builds URL query strings and reads typed values from the current request's query
 * string. ParseQueryString and the two ConvertQueryStringToString overloads are near inverses,
 * URL-decoding and URL-encoding names and values. The GetAdsPathParameter overloads all end in the
 * one reading from a collection, which passes the raw string to CreateAdsPathSafe.
 * CreateAdsPathSafe maps the path's server to a managed domain name or to the backend's host and
 * port.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Utils
{
	/// <summary>
	/// Contains helper methods for parsing / building query string.
	/// </summary>
	internal static class QueryStringUtils
	{
		#region Public methods

		public static NameValueCollection ParseQueryString(string str)
		{
			NameValueCollection result = new NameValueCollection();

			if (String.IsNullOrEmpty(str))
			{
				return result;
			}

			int length = str.Length;
			// The inner loop stops i on '&' or at the end, and the for loop's i++ then steps past
			// that '&' to the next pair.
			for (int i = 0; i < length; i++)
			{
				int startIndex = i;
				int equalSignIndex = -1;

				while (i < length)
				{
					char c = str[i];
					if (c == '=')
					{
						// Only the first '=' splits name from value, so "a=b=c" gives name "a" and
						// value "b=c".
						if (equalSignIndex < 0)
						{
							equalSignIndex = i;
						}
					}
					else if (c == '&')
					{
						break;
					}
					i++;
				}

				string paramName = null;
				string paramValue;

				if (equalSignIndex >= 0)
				{
					paramName = str.Substring(startIndex, equalSignIndex - startIndex);
					paramValue = str.Substring(equalSignIndex + 1, (i - equalSignIndex) - 1);
				}
				else
				{
					// A segment without '=' is stored under a null key, so "flag" gives (null,
					// "flag").
					paramValue = str.Substring(startIndex, i - startIndex);
				}

				// NameValueCollection.Add appends, so a repeated name keeps all of its values
				// under one key.
				result.Add(paramName != null ? HttpUtility.UrlDecode(paramName) : null, HttpUtility.UrlDecode(paramValue));

				// The loop ends right after a trailing '&', so the empty last pair is added here.
				// For "a=1&" the result is ("a", "1") and then (null, "").
				if ((i == length - 1) && (str[i] == '&'))
				{
					result.Add(null, string.Empty);
				}
			}

			return result;
		}

		public static string ConvertQueryStringToString(NameValueCollection queryString)
		{
			if (queryString == null || queryString.Count == 0)
			{
				return String.Empty;
			}

			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < queryString.Count; i++)
			{
				string key = queryString.GetKey(i);
				// The indexer joins multiple values with commas, so a key holding "1" and "2" is
				// written as "a=1%2c2".
				string value = queryString[i];

				if (!String.IsNullOrEmpty(key))
				{
					builder.Append(HttpUtility.UrlEncode(key));
					builder.Append("=");
				}

				if (value != null)
				{
					builder.Append(HttpUtility.UrlEncode(value));
				}
				builder.Append("&");
			}

			// Every pair is followed by '&', and the last one is cut off here. A null or empty key
			// writes only the value.
			return builder.ToString(0, builder.Length - 1);
		}

		/// <summary>
		/// Writes into the caller's builder and puts '&amp;' only between pairs. A null or empty
		/// collection adds nothing.
		/// </summary>
		public static void ConvertQueryStringToString(NameValueCollection queryString, StringBuilder resultBuilder)
		{
			if (queryString == null || queryString.Count == 0)
			{
				return;
			}

			for (int i = 0; i < queryString.Count; i++)
			{
				string key = queryString.GetKey(i);
				string value = queryString[i];

				if (!String.IsNullOrEmpty(key))
				{
					resultBuilder.Append(HttpUtility.UrlEncode(key));
					resultBuilder.Append("=");
				}

				if (value != null)
				{
					resultBuilder.Append(HttpUtility.UrlEncode(value));
				}

				if (i < queryString.Count - 1)
				{
					resultBuilder.Append("&");
				}
			}

		}
		
		public static string[] GetArrayStringParameter(IHttpContext context, string parameterName)
		{
			string[] parameterValue = context.Request.QueryString.GetValues(parameterName);

			if (parameterValue == null || parameterValue.Length == 0)
			{
				return new string[0];
			}
			// Repeated parameters are returned as they are. A single value is split on commas by
			// StringArrayConverter, so "a,b" gives two elements.
			if (parameterValue.Length > 1)
			{
				return parameterValue;
			}

			// use converter to split the string if it is serialized asarray
			StringArrayConverter saConverter = new StringArrayConverter();
			return (string[])saConverter.ConvertFrom(parameterValue[0]);
		}

		public static string GetStringParameter(IHttpContext context, string parameterName)
		{
			return context.Request.QueryString[parameterName];
		}

		public static bool GetBooleanParameter(IHttpContext context, string parameterName, bool defaultValue)
		{
			string parameterValue = GetStringParameter(context, parameterName);

			if (String.IsNullOrEmpty(parameterValue))
			{
				return defaultValue;
			}

			bool retVal;
			// Empty, missing or unparsable values give defaultValue. TryParse accepts "true" and
			// "false" in any case, but not "1" or "0".
			if (!(Boolean.TryParse(parameterValue, out retVal)))
			{
				return defaultValue;
			}

			return retVal;
		}

		public static AdsPath GetAdsPathParameter(IHttpContext context)
		{
			return GetAdsPathParameter(context.Request.QueryString, context);
		}

		public static AdsPath GetAdsPathParameter(IHttpContext context, string parameterName)
		{
			return GetAdsPathParameter(context.Request.QueryString, context, parameterName);
		}

		public static AdsPath GetAdsPathParameter(NameValueCollection queryString, IHttpContext context)
		{
			return GetAdsPathParameter(queryString, context, "path");
		}

		public static AdsPath GetAdsPathParameter(NameValueCollection queryString, IHttpContext context, string parameterName)
		{
			string pathStr = queryString[parameterName];

			if (String.IsNullOrEmpty(pathStr))
			{
				// A missing or empty parameter gives null rather than an exception.
				return null;
			}
			return CreateAdsPathSafe(pathStr, context);
		}

		#endregion


		#region Public static helper methods

		/// <summary>
		/// Rebuilds the path with the "Adaxes" provider and the original Path, changing only the
		/// server. A path without a server, or whose server matches neither a managed domain nor
		/// the backend DNS host name, gets a null server. Exceptions other than
		/// InvalidDomainException propagate.
		/// </summary>
		public static AdsPath CreateAdsPathSafe(string str, IHttpContext context)
		{
			AdsPath path = new AdsPath(str);

			string serverAuto = null;

			if (!String.IsNullOrEmpty(path.Server))
			{
				try
				{
					ManagedDomainCache domainCache = new ManagedDomainCache(context);
					ManagedDomain domain = domainCache.GetDomain(path.Server);

					serverAuto = domain.Name;
				}
				catch (InvalidDomainException)
				{
					IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);

					// Check whether the exception is thrown because we are
					// trying already managed Backend by its DNS name rather than
					// its pure IP address as it is specified in active configuration.
					if (path.Server.StartsWith(service.Backend.DnsHostName, StringComparison.OrdinalIgnoreCase))
					{
						// The DNS host name match is a case-insensitive prefix test, so
						// "host.example.com:389" also matches "host.example.com".
						serverAuto = service.Backend.GetHostPort();
					}
				}
			}

			return new AdsPath("Adaxes", serverAuto, path.Path);
		}
		#endregion
	}
}

namespace Daldalio.Adaxes.Web.Utils
{
	using System;
	using System.Collections.Specialized;
	using System.Globalization;
	using System.Text;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Defines a set of methods to build URLs.
	/// </summary>
	public static class UrlBuilder
	{
		#region Public methods
		/// <summary>
		/// Builds an URL to the specified page with the specified parameter.
		/// </summary>
		/// <param name="page">The path to the page, including the page extention.</param>
		/// <param name="paramName">The query string parameter name.</param>
		/// <param name="paramValue">The value of the query string parameter.</param>
		/// <returns>An URL to the specified page with the specified parameter.</returns>
		public static string BuildUrl(string page, string paramName, string paramValue)
		{
			// All three arguments must be non-empty, so an empty parameter value cannot be encoded
			// with this overload.
			ExceptionHelper.ThrowIfNullOrEmpty(page, "page");
			ExceptionHelper.ThrowIfNullOrEmpty(paramName, "paramName");
			ExceptionHelper.ThrowIfNullOrEmpty(paramValue, "paramValue");

			NameValueCollection collection = new NameValueCollection();
			collection.Add(paramName, paramValue);

			return BuildUrl(page, collection);
		}

		/// <summary>
		/// Builds an URL to the specified page with the specified query string parameters.
		/// </summary>
		/// <param name="page">The path to the page, including the page extension.</param>
		/// <param name="urlParams">The qury string parameters and their values.</param>
		/// <returns>An URL to the specified page with the specified query string parameters.</returns>
		public static string BuildUrl(string page, NameValueCollection urlParams)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(page, "page");

			// Without parameters the page is returned unchanged, with no "?".
			if (urlParams == null || urlParams.Count == 0)
			{
				return page;
			}

			StringBuilder result = new StringBuilder(page);
			result.Append("?");

			QueryStringUtils.ConvertQueryStringToString(urlParams, result);

			return result.ToString();
		}

		/// <summary>
		/// Converts an enumeration member into a string representation of its
		/// underlying integer value that can be used in an URL.
		/// </summary>
		/// <param name="value">An enumeration member to convert to a string.</param>
		/// <returns>A string representation of an enumeration member.</returns>
		public static string ConvertEnumToString(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (!value.GetType().IsEnum)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(Strings.ErrorParemeterNotEnumTemplate, "value"),
					"value");
			}

			// Converting to Int32 throws OverflowException for enum values outside the Int32
			// range, such as large ulong values.
			return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a string representation of a value of the specified enumeration.
		/// </summary>
		/// <param name="str">A string to convert to the enumeration type.</param>
		/// <param name="enumType">The type of the enumeration.</param>
		/// <returns>
		/// If the <paramref name="str"/> is not an integer number, the first member
		/// of the enumeration type. Otherwise, a numeric representation, which is cast
		/// to the enumeration type.
		/// </returns>
		public static object ConvertStringToEnum(string str, Type enumType)
		{
			if (enumType == null)
			{
				throw new ArgumentNullException("enumType");
			}

			Array enumValues = Enum.GetValues(enumType);

			if (String.IsNullOrEmpty(str))
			{
				// Empty or non-numeric input falls back to the first value from Enum.GetValues,
				// which is ordered by underlying value, not declaration order.
				return enumValues.GetValue(0);
			}

			int value;
			if (!Int32.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return enumValues.GetValue(0);
			}

			// Numbers that are not defined in the enum are still returned, cast to the type.
			return Enum.ToObject(enumType, value);
		}

		/// <summary>
		/// Returns safe redirect url for current context.
		/// </summary>
		/// <param name="originalUrl">the url to redirect to</param>
		/// <returns>safe url to causes page reload</returns>
		public static string GetSafeRedirectUrl(string originalUrl)
		{
			if (System.Web.HttpContext.Current == null)
			{
				return originalUrl;
			}

			var page = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;

			if (page == null)
			{
				return originalUrl;
			}
			System.Web.UI.ScriptManager manager = System.Web.UI.ScriptManager.GetCurrent(page);
			// Only a full postback with ASP.NET AJAX history state present needs the gateway to
			// clear that state first.
			if (manager != null && !manager.IsInAsyncPostBack && manager.EnableHistory && !String.IsNullOrEmpty(manager.GetStateString()))
			{
				if (System.Web.HttpContext.Current.Request.Browser.IsBrowser("IE"))
				{
					// IE caches page before handler invokation (even via redirect)
					return originalUrl;
				}

				// The target is resolved to a client URL before being passed, because the gateway
				// redirects outside the page's context.
				return BuildUrl(@"~/ClearHistoryStateGateway.ashx", "url", page.ResolveClientUrl(originalUrl));
			}

			return originalUrl;
		}

		#endregion
	}
}

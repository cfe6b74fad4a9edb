/*
 * Provides helpers for building HTML output. They pad whitespace-only text with &nbsp;, escape CSS
 * url() tokens, and append CSS classes to strings, builders and controls. They also add a version
 * query parameter to URLs, derive a short date pattern with abbreviated month names, and build a
 * URL-encoded application path for cookies. The AddCssClass overloads build on each other: the
 * control and child-control helpers all end in the string overload.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Utils
{
	internal static class HtmlUtils
	{
		#region Const

		private class Const
		{
			public const char QuoteChar = '"';
			public const char OpenBracketChar = '(';
			public const char CloseBracketChar = ')';
			public const char CommaChar = ',';
			public const char SpaceChar = ' ';
			public const char ApostropheChar = '\'';
		}

		#endregion


		#region public methods

		/// <summary>
		/// Returns str unchanged when it has any non-whitespace character. Otherwise each space
		/// becomes &amp;nbsp; so the text still takes up room in HTML, for example "  " gives
		/// "&amp;nbsp;&amp;nbsp;". Tabs and other whitespace are copied as they are. A null str
		/// throws at Trim.
		/// </summary>
		public static string EnsureStringIsNotOnlySpaces(string str)
		{
			if (!String.IsNullOrEmpty(str.Trim()))
			{
				return str;
			}

			StringBuilder builder = new StringBuilder();
			foreach (char c in str)
			{
				if (c == ' ')
				{
					builder.Append("&nbsp;");
				}
				else
				{
					builder.Append(c);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Encodes <see cref="string"/> to be used in CSS as a <c>url()</c> string.
		/// </summary>
		/// <param name="str">
		/// The URI to be encoded.
		/// </param>
		/// <returns>
		/// Encoded string.
		/// </returns>
		public static string EncodeCssUri(string str)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(str, "str");

			StringBuilder builder = new StringBuilder(str.Length);

			foreach (char c in str)
			{
				// Each of ( ) , space ' and " gets a backslash in front, for example "a b(1).png"
				// becomes "a\ b\(1\).png".
				if ((c == Const.OpenBracketChar) || (c == Const.CloseBracketChar) || (c == Const.CommaChar)
					|| (c == Const.SpaceChar) || (c == Const.ApostropheChar) || (c == Const.QuoteChar))
				{
					// Escape CSS token delimiters
					builder.Append('\\');
				}

				builder.Append(c);
			}

			return builder.ToString();
		}

		/// <summary>
		/// There is no check for duplicates: AddCssClass("a", "a") returns "a a". A null or empty
		/// original returns newCssClass unchanged.
		/// </summary>
		public static string AddCssClass(string originalCssClass, string newCssClass)
		{
			if (string.IsNullOrEmpty(originalCssClass))
			{
				return newCssClass;
			}

			return originalCssClass + " " + newCssClass;
		}

		public static void AddCssClass(this StringBuilder container, string cssClass)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(cssClass, "cssClass");

			// A space is added only before the second and later classes, so the result never
			// starts with a space.
			if (container.Length != 0)
			{
				container.Append(" ");
			}

			container.Append(cssClass);
		}

		/// <summary>
		/// A WebControl gets the class through CssClass and an HtmlControl through its "class"
		/// attribute. Any other kind of control is left unchanged.
		/// </summary>
		public static void AddCssClass(Control control, string cssClass)
		{
			WebControl webControl = control as WebControl;
			if (webControl != null)
			{
				webControl.CssClass = AddCssClass(webControl.CssClass, cssClass);
				return;
			}

			HtmlControl htmlControl = control as HtmlControl;
			if (htmlControl != null)
			{
				htmlControl.Attributes["class"] = AddCssClass(htmlControl.Attributes["class"], cssClass);
			}
		}

		/// <summary>
		/// Only direct children are searched, and only the first one that matches the predicate
		/// gets the class.
		/// </summary>
		public static void AddCssClassToFirstChild(Control parentControl, Predicate<Control> predicate, string cssClass)
		{
			for (int i = 0; i < parentControl.Controls.Count; ++i)
			{
				Control childControl = parentControl.Controls[i];
				if (predicate(childControl))
				{
					AddCssClass(childControl, cssClass);
					break;
				}
			}
		}

		public static void AddCssClassToLastChild(Control parentControl, Predicate<Control> predicate, string cssClass)
		{
			// Scans from the end, so only the last matching direct child gets the class.
			for (int i = parentControl.Controls.Count - 1; i >= 0; --i)
			{
				Control childControl = parentControl.Controls[i];
				if (predicate(childControl))
				{
					AddCssClass(childControl, cssClass);
					break;
				}
			}
		}

		public static string CreateVersionedUrl(string url)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(url, "url");

			// The version comes from the executing assembly, so the URL changes whenever that
			// version changes. An existing query string gets "&v=..." and a URL without one gets
			// "?v=...".
			string adaxesVersionQP = "v=" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
			if (url.IndexOf('?') >= 0)
			{
				return url + "&" + adaxesVersionQP;
			}
			else
			{
				return url + "?" + adaxesVersionQP;
			}
		}

		public static string GetDateFormat()
		{
			// Each run of M's becomes MMM, for example "M/d/yyyy" gives "MMM/d/yyyy" and
			// "MM/dd/yyyy" gives "MMM/dd/yyyy".
			Regex regexDateFormat = new Regex("M+");
			return regexDateFormat.Replace(
				 System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, "MMM");
		}

		public static string GetCurrentAppCookiePath(IHttpContext httpContext, bool useExactApplicationPath)
		{
			string applicationPath;

			if (useExactApplicationPath)
			{
				// HttpContext.Current is not used intentionally
				// to avoid exceptions while session is not accessible.
				applicationPath = httpContext.Request.ApplicationPath;
			}
			else
			{
				// Takes the prefix of RawUrl that is as long as ApplicationPath, which keeps the
				// client's casing. For example, ApplicationPath "/App" with RawUrl
				// "/app/Default.aspx" gives "/app".
				if (httpContext.Request.RawUrl.Length >= httpContext.Request.ApplicationPath.Length)
				{
					applicationPath = httpContext.Request.RawUrl.Substring(0, httpContext.Request.ApplicationPath.Length);
				}
				else
				{
					applicationPath = httpContext.Request.ApplicationPath;
				}
			}

			string[] splittedAppPath = applicationPath.Split('/');
			for (int i = 0; i < splittedAppPath.Length; ++i)
			{
				// Each segment is encoded on its own so the slashes survive. UrlEncode writes a
				// space as '+', which is then replaced, so "/My App" becomes "/My%20App".
				splittedAppPath[i] = HttpUtility.UrlEncode(splittedAppPath[i]).Replace("+", "%20");
			}

			string encodedApplicationPath = String.Join("/", splittedAppPath);
			return encodedApplicationPath;
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// Contains helper methods for building LDAP filters based on a wide range of conditions.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An LDAP filter is a Boolean expression that restricts the set of objects or elements returned by some LDAP operation. This class is intended to help those LDAP users who do not know the exact syntax of LDAP filters. Using this class, a programmer can avoid writing a string that consists of many parentheses and is difficult to read.
	/// </para>
	/// <para>
	/// This class is based on RFC 2254: The String Representation of LDAP Search Filters. For more generic information about LDAP filters, see <a href="http://en.wikipedia.org/wiki/LDAP_Data_Interchange_Format#LDAP_filters">http://en.wikipedia.org/wiki/LDAP_Data_Interchange_Format#LDAP_filters</a>.
	/// </para>
	/// </remarks>
	public static class FilterBuilder
	{
		/// <summary>
		/// An object is a user (no interdomain trust accounts). This filter is not equivalent to <c>(objectClass=user)</c>.
		/// </summary>
		public const string UserTypeFilter = "(sAMAccountType=805306368)";

		/// <summary>
		/// Excludes objects whose <c>msExchRecipientTypeDetails</c> attribute marks them as Exchange mailboxes.
		/// </summary>
		public const string ExcludeMailboxesFilter = "(|(!(msExchRecipientTypeDetails=*))" 
			+ "(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202)))";

        /// <summary>
        /// This filter ensures that only users will be returned, no Exchange mailboxes will be listed.
        /// It is a mixture from <see cref="UserTypeFilter" /> and <see cref="ExcludeMailboxesFilter" /> filters.
        /// </summary>
        public const string UserOnlyFilter = "(&" + UserTypeFilter + ExcludeMailboxesFilter + ")";

		internal const string OrSign = "|";
		internal const string AndSign = "&";
		internal const string NotSign = "!";
		internal const string GreaterSign = ">=";
		internal const string LessSign = "<=";
		internal const string EqualSign = "=";
		internal const string LeftParentheses = "(";
		internal const string RightParentheses = ")";
		internal const string ColonSign = ":";

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and attribute value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and attribute value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value
		/// assertion, followed by a right parenthesis. Attribute value assertion includes an attribute type descriptor,
		/// followed by an equal sign (=), followed
		/// by an attribute value.
		/// Returned value is <c>(<paramref name="attributeType"/>=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string Create(string attributeType, string attributeValue)
		{
			// Passing false means an asterisk in the value is escaped, so the filter matches the
			// literal character rather than acting as a wildcard.
			return Create(attributeType, attributeValue, false);
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and attribute value and leaves asterisk character unescaped.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <param name="doNotEscapeAsterisk">Determines whether to escape the asterisk character</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and attribute value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> or <c>attributeValue</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value
		/// assertion, followed by a right parenthesis. Attribute value assertion includes an attribute type descriptor,
		/// followed by an equal sign (=), followed
		/// by an attribute value.
		/// Returned value is <c>(<paramref name="attributeType"/>=<paramref name="attributeValue"/>)</c>.
		/// <para>
		/// If <paramref name="doNotEscapeAsterisk"/> parameter is set to false, the asterisk character is escaped as well. Use this parameter if the attribute must match/exclude an exact value.
		/// </para>
		/// </remarks>
		public static string Create(string attributeType, string attributeValue, bool doNotEscapeAsterisk)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValue, "attributeValue");
			// Only the value is escaped; the attribute type is inserted verbatim, so it must
			// already be a valid attribute description. With doNotEscapeAsterisk true, "*"
			// survives, which turns the equality into a presence or substring match, as
			// CreateAttributeHasValueFilter relies on.
			return LeftParentheses + attributeType + EqualSign
			       + Transform.EscapeLdapFilterValue(attributeValue, doNotEscapeAsterisk)
			       + RightParentheses;
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and attribute value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and attribute value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value
		/// assertion, followed by a right parenthesis. Attribute value assertion includes an attribute type descriptor,
		/// followed by an equal sign (=), followed
		/// by an attribute value.
		/// Returned value is <c>(<paramref name="attributeType"/>=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string Create(string attributeType, byte[] attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (attributeValue == null)
			{
				throw new ArgumentNullException("attributeValue");
			}
			// Binary values are written as escaped hex bytes rather than text, so any byte value,
			// including ones that would otherwise end or split the filter, can appear in the
			// assertion.
			return LeftParentheses + attributeType + EqualSign
			       + Transform.ToRfc2254HexString(attributeValue) + RightParentheses;
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and attribute value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and attribute value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value
		/// assertion, followed by a right parenthesis. Attribute value assertion includes an attribute type descriptor,
		/// followed by an equal sign (=), followed
		/// by an attribute value.
		/// Returned value is <c>(<paramref name="attributeType"/>=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string Create(string attributeType, Guid attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			// Guid.ToByteArray stores the first three fields little-endian, so the bytes differ
			// from the order of the hyphenated text form. The filter therefore uses the in-memory
			// byte order, not the printed digits.
			return Create(attributeType, attributeValue.ToByteArray());
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and attribute value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and attribute value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value
		/// assertion, followed by a right parenthesis. Attribute value assertion includes an attribute type descriptor,
		/// followed by an equal sign (=), followed
		/// by an attribute value.
		/// Returned value is <c>(<paramref name="attributeType"/>=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string Create(string attributeType, Sid attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (attributeValue == null)
			{
				throw new ArgumentNullException("attributeValue");
			}
			// The buffer is sized from BinaryLength and filled from offset 0, so it holds the
			// whole binary form with no trailing bytes before being hex-encoded by the byte
			// overload.
			var binary = new byte[attributeValue.BinaryLength];
			attributeValue.GetBinaryForm(binary, 0);
			return Create(attributeType, binary);
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified GUID object.
		/// </summary>
		/// <param name="attributeValue">A GUID object.</param>
		/// <returns>An LDAP filter that consists of the specified GUID object.</returns>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by the name of the unique
		/// attribute of the GUID type (the <c>objectGuid</c> attribute); followed by an
		/// equal sign (=), followed by an attribute value consisting of a specified GUID object followed by a right
		/// parenthesis.
		/// * returned value is <c>(objectGuid=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string Create(Guid attributeValue)
		{
			return Create("objectGuid", attributeValue);
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified SID object.
		/// </summary>
		/// <param name="attributeValue">An SID object.</param>
		/// <returns>An LDAP filter that consists of the specified SID object.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by the name of the unique
		/// attribute of the SID type (the <c>objectSid</c> attribute); followed by an
		/// equal sign (=), followed by an attribute value consisting of a specified SID object followed by a right
		/// parenthesis.
		/// * returned value is <c>(objectSid=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string Create(Sid attributeValue)
		{
			return Create("objectSid", attributeValue);
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type, attribute value, and matching sign.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <param name="matchingSign">A matching sign.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type, attribute value, and matching sign.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c>, <c>attributeValue</c> or <c>matchingSign</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c>, <c>attributeValue</c> or <c>matchingSign</c> is an empty string.</exception>
		/// <remarks>
		/// The matching sign points to the operator you want to use in your search filter; for example, "&gt;=", "&lt;=", or
		///"=". The standard LDAP search filter syntax consists of a left parenthesis, followed by an attribute value
		/// assertion, followed by a right parenthesis. The attribute value is not escaped.
		/// Method returns a value similar to <c>(attributeType&gt;=attributeValue)</c>.
		/// </remarks>
		public static string Create(string attributeType, string attributeValue, string matchingSign)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValue, "attributeValue");
			ExceptionHelper.ThrowIfNullOrEmpty(matchingSign, "matchingSign");
			// The value is inserted unescaped, so the caller must escape parentheses, backslashes
			// and asterisks itself. The sign is also unchecked, so any text between type and value
			// is accepted.
			return LeftParentheses + attributeType + matchingSign + attributeValue + RightParentheses;
		}

		/// <summary>
		/// Constructs a LDAP filter that is a greater-or-equal expression for the specified attribute type and value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>A greater-or-equal filter expression for the specified attribute type and value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> or <c>attributeValue</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value assertion, followed by
		/// a right parenthesis. Composing a filter is done recursively. Each search filter component
		/// can be an AND, OR, or NOT expression, or an attribute value assertion. The greater-or-equal filter expression format is: <c>(attributeType>=attributeValue)</c>.
		/// </remarks>
		public static string CreateGreater(string attributeType, string attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValue, "attributeValue");
			// The value is escaped, so a range bound containing "(" or ")" cannot break the filter
			// structure.
			return LeftParentheses + attributeType + GreaterSign + Transform.EscapeLdapFilterValue(attributeValue) + RightParentheses;
		}

		/// <summary>
		/// Constructs a LDAP filter that is a greater-or-equal expression for the specified attribute type and value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>A greater-or-equal filter expression for the specified attribute type and value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value assertion, followed by a right parenthesis. Composing
		/// a filter is done recursively. Each search filter component can be an AND, OR, or NOT expression, or an
		/// attribute value assertion. The greater-or-equal filter expression format is: <c>(attributeType >= attributeValue)</c>.
		/// </remarks>
		public static string CreateGreater(string attributeType, int attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			// Invariant culture keeps the digits free of group separators and culture-specific
			// minus signs, so -5 yields "(attr>=-5)" on any locale. The resulting string is then
			// escaped, which leaves plain digits unchanged.
			return CreateGreater(attributeType, attributeValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Constructs a LDAP filter that is a greater-or-equal expression for the specified attribute type and value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>A greater-or-equal filter expression for the specified attribute type and value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value assertion, followed by a right parenthesis. Composing
		/// a filter is done recursively. Each search filter component can be an AND, OR, or NOT expression, or an
		/// attribute value assertion. The greater-or-equal filter expression format is: <c>(attributeType >= attributeValue)</c>.
		/// </remarks>
		public static string CreateGreater(string attributeType, long attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			return CreateGreater(attributeType, attributeValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Constructs a LDAP filter that is a less-or-equal expression for the specified attribute type and value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>A less-or-equal filter expression for the specified attribute type and value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> or <c>attributeValue</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value assertion, followed by
		/// a right parenthesis. Composing a filter is done recursively. Each search filter component
		/// can be an AND, OR, or NOT expression, or an attribute value assertion. The less-or-equal filter expression format is: <c>(attributeType &lt;= attributeValue)</c>.
		/// </remarks>
		public static string CreateLess(string attributeType, string attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValue, "attributeValue");
			// Same escaping rule as CreateGreater; the bound is compared by the server according
			// to the attribute's syntax, not by this code.
			return LeftParentheses + attributeType + LessSign + Transform.EscapeLdapFilterValue(attributeValue) + RightParentheses;
		}

		/// <summary>
		/// Constructs a LDAP filter that is a less-or-equal expression for the specified attribute type and value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>A less-or-equal filter expression for the specified attribute type and value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value assertion, followed by a right parenthesis. Composing
		/// a filter is done recursively. Each search filter component can be an AND, OR, or NOT expression, or an
		/// attribute value assertion. The  less-or-equal filter expression format is: <c>(attributeType &lt;= attributeValue)</c>.
		/// </remarks>
		public static string CreateLess(string attributeType, int attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			// Formatted with invariant culture so 1000 stays "1000" rather than a locale-grouped
			// form.
			return CreateLess(attributeType, attributeValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Constructs a LDAP filter that is a less-or-equal expression for the specified attribute type and value.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>A less-or-equal filter expression for the specified attribute type and value.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute value assertion, followed by a right parenthesis. Composing
		/// a filter is done recursively. Each search filter component can be an AND, OR, or NOT expression, or an
		/// attribute value assertion. The less-or-equal filter expression format is: <c>(attributeType &lt;= attributeValue)</c>.
		/// </remarks>
		public static string CreateLess(string attributeType, long attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			return CreateLess(attributeType, attributeValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Combines several filter expressions with the OR operator for the specified attribute type and values.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="values">String values.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and values joined by the OR operator.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>values</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of several equality filter expressions combined with the
		/// OR operator. OR operator is implemented as follows: the OR operator is placed before the search filter components,
		/// which are then enclosed in parentheses. Composing a filter is done recursively. Each search filter component can
		/// be an AND, OR, or NOT expression, or an attribute value assertion.
		/// String values are escaped just as in <see cref="Create(string, string)"/>. 
		/// The OR filter expression format is: <c>(|(attributeType=value1)(attributeType=value2)
		/// (attributeType=value3))</c>.
		/// </remarks>
		public static string CombineWithOr(string attributeType, params string[] values)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			// A call with exactly two string arguments, such as CombineWithOr("cn", "x"), binds to
			// the two-filter overload instead of this params overload, because a normal-form match
			// wins over an expanded params match. Pass an array to reach this overload with a
			// single value.
			return Create(attributeType, values, OrSign);
		}

		/// <summary>
		/// Combines several filter expressions with the OR operator for the specified attribute type and values.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="values">String values.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and values joined by the OR operator.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>values</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of several equality filter expressions combined with the
		/// OR operator. OR operator is implemented as follows: the OR operator is placed before the search filter components,
		/// which are then enclosed in parentheses. Composing a filter is done recursively. Each search filter component can
		/// be an AND, OR, or NOT expression, or an attribute value assertion. String values are escaped just as in <see cref="Create(string, string)"/>.
		/// The OR filter expression format is: <c>(|(attributeType=value1)(attributeType=value2)
		/// (attributeType=value3))</c>.
		/// </remarks>
		public static string CombineWithOr(string attributeType, ICollection<string> values)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			// Values are escaped individually and each becomes its own equality term under one OR.
			return Create(attributeType, values, OrSign);
		}

		/// <summary>
		/// Combines several filter expressions with the OR operator for the specified attribute type and values.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="values">Binary values.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and values joined by the OR operator.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>values</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of several equality filter expressions combined with the
		/// OR operator. OR operator is implemented as follows: the OR operator is placed before the search filter components,
		/// which are then enclosed in parentheses. Composing a filter is done recursively. Each search filter component can
		/// be an AND, OR, or NOT expression, or an attribute value assertion. Binary values are encoded just as in <see cref="Create(string, byte[])"/>.
		/// The OR filter expression format is: <c>(|(attributeType=value1)(attributeType=value2)
		/// (attributeType=value3))</c>.
		/// </remarks>
		public static string CombineWithOr(string attributeType, ICollection<byte[]> values)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			return Create(attributeType, values, OrSign);
		}

		/// <summary>
		/// Combines several filter expressions with the OR operator for the specified attribute type and values.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="values">GUID values.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and values joined by the OR operator.</returns>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> or <c>values</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of several equality filter expressions combined with the
		/// OR operator. OR operator is implemented as follows: the OR operator is placed before the search filter components,
		/// which are then enclosed in parentheses. Composing a filter is done recursively. Each search filter component can
		/// be an AND, OR, or NOT expression, or an attribute value assertion. GUID values are encoded just as in <see cref="Create(string, byte[])"/>.
		/// The OR filter expression format is: <c>(|(attributeType=value1)(attributeType=value2)
		/// (attributeType=value3))</c>.
		/// </remarks>
		public static string CombineWithOr(string attributeType, ICollection<Guid> values)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			var result = new StringBuilder();
			result.Append(LeftParentheses);
			result.Append(OrSign);
			foreach (Guid currValue in values)
			{
				// Each GUID goes through the byte-array path, so the same byte order as
				// Create(string, Guid) applies. An empty collection produces "(|)" since nothing
				// here checks the count.
				result.Append(Create(attributeType, currValue.ToByteArray()));
			}
			result.Append(RightParentheses);

			return result.ToString();
		}

		/// <summary>
		/// Combines two filter expressions with the OR operator.
		/// </summary>
		/// <param name="filterA">An LDAP filter.</param>
		/// <param name="filterB">An LDAP filter.</param>
		/// <returns><paramref name="filterA"/> and <paramref name="filterB"/> filters joined by the OR operator or an empty string.</returns>
		/// <remarks>
		/// If one of passed filter expressions is empty, the resulting filter will consist of only the second filter, 
		/// that is why this is the recommended way of combining dynamic filter parts in common situations.
		/// The OR filter expression format is: <c>(|(filterA)(filterB))</c>.
		/// </remarks>
		public static string CombineWithOr(string filterA, string filterB)
		{
			// Either argument may be null or empty; the other is returned untouched. When both are
			// empty, filterB itself is returned, so the result may be null.
			if (String.IsNullOrEmpty(filterA))
			{
				return filterB;
			}
			if (String.IsNullOrEmpty(filterB))
			{
				return filterA;
			}
			// The capacity is only a sizing hint; the appended content determines the actual
			// string.
			var sb = new StringBuilder(filterA.Length + filterB.Length + LeftParentheses.Length + RightParentheses.Length + AndSign.Length);
			sb.Append(LeftParentheses);
			sb.Append(OrSign);
			// Operands are appended as given, so each must already be a complete parenthesized
			// filter, for example "(a=1)" and "(b=2)" giving "(|(a=1)(b=2))".
			sb.Append(filterA);
			sb.Append(filterB);
			sb.Append(RightParentheses);
			return sb.ToString();
		}

		/// <summary>
		/// Combines two filter expressions with the AND operator.
		/// </summary>
		/// <param name="filterA">An LDAP filter.</param>
		/// <param name="filterB">An LDAP filter.</param>
		/// <returns><paramref name="filterA"/> and <paramref name="filterB"/> filters joined by the AND operator or an empty string.</returns>
		/// <remarks>
		/// If one of passed filter expressions is empty, the resulting filter will consist of only the second filter, 
		/// that is why this is the recommended way of combining dynamic filter parts in common situations.
		/// The AND filter expression format is: <c>(&amp;(filterA)(filterB))</c>.
		/// </remarks>
		public static string CombineWithAnd(string filterA, string filterB)
		{
			// Empty-operand rule matches CombineWithOr: with one side empty, the other is returned
			// without an AND wrapper.
			if (String.IsNullOrEmpty(filterA))
			{
				return filterB;
			}
			if (String.IsNullOrEmpty(filterB))
			{
				return filterA;
			}
			var sb = new StringBuilder(filterA.Length + filterB.Length + LeftParentheses.Length + RightParentheses.Length + AndSign.Length);
			sb.Append(LeftParentheses);
			sb.Append(AndSign);
			// Operands are not validated or escaped here; they must already be well-formed
			// filters.
			sb.Append(filterA);
			sb.Append(filterB);
			sb.Append(RightParentheses);
			return sb.ToString();
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and bits to match.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="bits">Bits to match.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and bits to match.</returns>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <remarks>
		/// The method calls <see cref="CreateExtensible(String, String, string)"/>
		/// method with a matching rule "1.2.840.113556.1.4.803", and its output is the following filter:
		/// <c>(attributeType:1.2.840.113556.1.4.803:=bits)</c>. This method is recommended if you are going to check if all
		/// the specified bits are set in a bitwise attribute. Use the method
		/// <see cref="CreateBitOrMatch">CreateBitOrMatch</see> if you are going to check if any of the bits
		/// is set in a bitwise attribute.
		/// </remarks>
		public static string CreateBitAndMatch(string attributeType, int bits)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			// The bit mask is written in decimal; for example, 2 gives
			// "(attr:1.2.840.113556.1.4.803:=2)". A negative int is written with a leading minus
			// sign.
			return CreateExtensible(attributeType, "1.2.840.113556.1.4.803", bits.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and bits to match.
		/// </summary>
		/// <param name="attributeType">An LDAP attribute type.</param>
		/// <param name="bits">Bits to match.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and bits to match.</returns>
		/// <exception cref="ArgumentException"><c>attributeType</c> is an empty string.</exception>
		/// <exception cref="ArgumentNullException"><c>attributeType</c> is a <c>null</c> reference.</exception>
		/// <remarks>
		/// The method calls <see cref="CreateExtensible(String, String, string)"/>
		/// method with a matching rule "1.2.840.113556.1.4.804", and its output is the following filter:
		/// <c>(attributeType:1.2.840.113556.1.4.804:=bits)</c>. This method is recommended if you are going to check if the
		/// attribute has at least some of the specified bits set. Use the method
		/// <see cref="CreateBitAndMatch">CreateBitAndMatch</see> if you are going to check if a match is made on a full group of bits.
		/// </remarks>
		public static string CreateBitOrMatch(string attributeType, long bits)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			// Takes a long, unlike the AND variant, so masks above the int range can be expressed.
			// For example, 5 gives "(attr:1.2.840.113556.1.4.804:=5)".
			return CreateExtensible(attributeType, "1.2.840.113556.1.4.804", bits.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Creates a filter from filter parts collection and logical sign.
		/// </summary>
		/// <param name="sign">A logical sign which specifies how to join filters.</param>
		/// <param name="filterParts">A collection of filter parts.</param>
		/// <returns>Combined LDAP search filter.</returns>
		public static string CreateFromParts(string sign, ICollection<string> filterParts)
		{
			return CreateFromParts(sign, filterParts, false);
		}

		/// <summary>
		/// Creates a filter from filter parts collection and logical sign.
		/// </summary>
		/// <param name="sign">A logical sign which specifies how to join filters.</param>
		/// <param name="filterParts">A collection of filter parts.</param>
		/// <param name="isSignRequired">Determines if sign is required to combine filters.</param>
		/// <returns>Combined LDAP search filter.</returns>
		public static string CreateFromParts(string sign, ICollection<string> filterParts, bool isSignRequired)
		{
			// A null or empty collection yields an empty string, which the two-filter combine
			// methods then treat as "no restriction".
			if (filterParts == null || filterParts.Count == 0)
			{
				return String.Empty;
			}
			// A single part is returned without the operator unless isSignRequired is set. Set it
			// for "!" so one part still gets the "(!...)" wrapper.
			if (!isSignRequired && filterParts.Count == 1)
			{
				return filterParts.First();
			}
			var sb = new StringBuilder();
			sb.Append(LeftParentheses + sign);
			foreach (string currentFilter in filterParts)
			{
				// Parts are concatenated verbatim and the sign is unchecked, so each part must be
				// a complete filter.
				sb.Append(currentFilter);
			}
			sb.Append(RightParentheses);
			return sb.ToString();
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified attribute type and attribute value.
		/// </summary>
		/// <param name="attributeType">A LDAP attribute type.</param>
		/// <param name="matchingRule">A matching rule OID or ANR.</param>
		/// <param name="attributeValue">An attribute value.</param>
		/// <returns>An LDAP filter that consists of the specified attribute type and attribute value.</returns>
		/// <exception cref="ArgumentException"><c>attributeType</c>, <c>matchingRule</c> or <c>attributeValue</c> is an empty string.</exception>
		/// <exception cref="ArgumentNullException"><c>attributeType</c>, <c>matchingRule</c> or <c>attributeValue</c> is a <c>null</c> reference.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by an attribute type descriptor,
		/// followed by a colon, followed by an OID specifying a matching rule, followed by a colon, followed by
		/// an equal sign, followed by an attribute value followed by a right parenthesis. The returned value
		/// is <c>(<paramref name="attributeType"/>:<paramref name="matchingRule"/>:=<paramref name="attributeValue"/>)</c>.
		/// </remarks>
		public static string CreateExtensible(string attributeType, string matchingRule, string attributeValue)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			ExceptionHelper.ThrowIfNullOrEmpty(matchingRule, "matchingRule");
			ExceptionHelper.ThrowIfNullOrEmpty(attributeValue, "attributeValue");
			// No value escaping happens here; callers pass matching-rule values such as the
			// decimal bit masks above.
			return (LeftParentheses + attributeType + ColonSign + matchingRule + ColonSign + EqualSign + attributeValue
			        + RightParentheses);
		}

		/// <summary>
		/// Constructs a LDAP filter that consists of the specified filter in inverted form.
		/// </summary>
		/// <param name="filter">An LDAP filter to invert.</param>
		/// <returns>An LDAP filter that consists of the specified filter in inverted form.</returns>
		/// <exception cref="ArgumentNullException"><c>filter</c> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><c>filter</c> is an empty string.</exception>
		/// <remarks>
		/// LDAP filter consists of a left parenthesis, followed by the NOT operator, followed by the search filter
		/// component, followed by a right parenthesis.
		/// The returned value is <c>(!<paramref name="filter"/>)</c>.
		/// </remarks>
		public static string CreateNegation(string filter)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(filter, "filter");
			// The operand must already carry its own parentheses; "(a=1)" becomes "(!(a=1))".
			return LeftParentheses + NotSign + filter + RightParentheses;
		}

		/// <summary>
		/// Returns the filter expression that checks if an object is of the specified type.
		/// </summary>
		/// <param name="objectType">An object type.</param>
		/// <returns>A filter expression that checks if an object is of the specified type.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="objectType"/> is a <c>null</c> reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="objectType"/> is an empty string.</exception>
		/// <remarks>
		/// The method calls <see cref="CreateObjectTypesFilter(ICollection{string})"/> with a single object type.
		/// </remarks>
		public static string CreateObjectTypeFilter(string objectType)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			// A single type yields the bare type filter with no OR wrapper.
			return CreateObjectTypesFilter(new[] {objectType});
		}

		/// <summary>
		/// Returns the filter expression that checks if an object is of one of the specified types.
		/// </summary>
		/// <param name="objectTypes">A collection of object types.</param>
		/// <returns>A filter expression that checks if an object is of one of the specified types.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="objectTypes"/> is a <c>null</c> reference.</exception>
		/// <remarks>
		/// If an element equals <c>user</c> (case insensitive), the filter <c>(sAMAccountType=805306368)</c> is used, which matches users only (no trust accounts).
		/// For <c>volume</c> the <c>objectClass</c> attribute is checked, for <c>inetOrgPerson</c> the user filter is combined with the <c>objectClass</c> check,
		/// for <c>contact</c> both <c>objectCategory</c> and <c>objectClass</c> are checked. Otherwise, the <c>objectCategory</c> attribute is checked.
		/// If the collection is empty, the filter matches no objects.
		/// </remarks>
		public static string CreateObjectTypesFilter(ICollection<string> objectTypes)
		{
			if (objectTypes == null)
			{
				throw new ArgumentNullException("objectTypes");
			}

			if (objectTypes.Count == 0)
			{
				// An empty collection means no type is allowed, so the filter matches nothing
				// instead of everything.
				return CreateNegation("(objectClass=*)");
			}

			var filter = new StringBuilder();

			// The OR wrapper is added only for two or more types, and it is closed by the matching
			// check after the loop; both checks must stay in sync.
			if (objectTypes.Count > 1)
			{
				filter.Append("(|");
			}

			foreach (string objectype in objectTypes)
			{
				// Comparisons are ordinal and case-insensitive, so "USER" takes the same branch.
				// Duplicate entries produce duplicate OR branches.
				if (StringComparer.OrdinalIgnoreCase.Equals("user", objectype))
				{
					filter.Append(UserTypeFilter);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals("volume", objectype))
				{
					// This type is matched by objectClass instead of objectCategory.
					filter.Append(Create("objectClass", objectype));
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals("inetOrgPerson", objectype))
				{
					// inetOrgPerson is narrowed to objects that also satisfy the user type filter.
					filter.Append("(&" + UserTypeFilter);
					filter.Append(Create("objectClass", objectype));
					filter.Append(")");
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals("contact", objectype))
				{
					// Contact requires both the category and the class to match.
					filter.Append("(&");
					filter.Append(Create("objectCategory", objectype));
					filter.Append(Create("objectClass", objectype));
					filter.Append(")");
				}
				else
				{
					// Any other name is escaped through Create and compared against
					// objectCategory.
					filter.Append(Create("objectCategory", objectype));
				}
			}

			if (objectTypes.Count > 1)
			{
				filter.Append(")");
			}
			return filter.ToString();
		}

		/// <summary>
		/// Returns the filter expression that check if the attribute has any value.
		/// </summary>
		/// <param name="attributeName">An attribute name.</param>
		/// <returns>A filter expression that checks if the attribute has any value.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="attributeName"/> parameter is <c>null</c>.</exception>
		/// <exception cref="ArgumentException"><paramref name="attributeName"/> parameter is an empty string.</exception>
		/// <remarks>
		/// The method calls <see cref="Create(string, string, bool)"/> method with the following parameters set: attribute type equals <paramref name="attributeName"/>,
		/// <c>doNotEscapeAsterisk</c> equals <c>true</c> and attribute value equals asterisk character.
		/// </remarks>
		public static string CreateAttributeHasValueFilter(string attributeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");
			return Create(attributeName, "*", true);
		}
		/// <summary>
		/// Creates a filter expression that check if the attribute does not have a value. 
		/// </summary>
		/// <param name="attributeName">An attribute name.</param>
		/// <returns>A filter expression that checks if the attribute does not exist or is missing.</returns>
		/// <remarks>
		/// The method calls <see cref="CreateNegation(string)"/>
		/// method with a filter, returned by <see cref="CreateAttributeHasValueFilter(string)"/> method as a parameter.
		/// </remarks>
		public static string CreateAttributeDoesNotHaveValueFilter(string attributeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");
			return CreateNegation(CreateAttributeHasValueFilter(attributeName));
		}

		/// <summary>
		/// This filter doesn't apply to any object in the directory.
		/// </summary>
		public static string CreateNoObjectFilter()
		{
			return CreateNegation("(objectClass=*)");
		}

		/// <summary>
		/// Extracts LDAP filter from the object criteria passed if the criteria does not contain additional restrictions.
		/// </summary>
		/// <param name="criteria">An object criteria.</param>
		/// <returns>An LDAP filter extracted from the object criteria.</returns>
		/// <remarks>
		/// <para>
		/// If criteria is <c>null</c> or does not contain any restrictions, the result is <c>(objectClass=*)</c>.
		/// </para>
		/// <para>
		/// LDAP filter will only be extracted if the criteria has only one type of object and an <see cref="AdvancedCriteriaItem"/> associated with this type,
		/// therefore the result may be <c>null</c>.
		/// </para>
		/// </remarks>
		public static string Extract(Criteria criteria)
		{
			// A null criteria or one without restrictions maps to a filter matching every object,
			// which is distinct from the null returned below.
			if (criteria == null || criteria.HasNoRestriction())
			{
				return "(objectClass=*)";
			}
			// we can only use LDAP filter if the only object type is present and advanced criteria item is associated with the object type
			if (criteria.ObjectTypes.Length == 1)
			{
				string objType = criteria.ObjectTypes[0];
				// The criteria is used only when its single type is empty or "*"; that same key is
				// used to look up the compound item.
				if (String.IsNullOrEmpty(objType) || objType.Equals("*", StringComparison.OrdinalIgnoreCase))
				{
					CompoundCriteriaItem compositeItem = criteria[objType];
					// Only a lone advanced item can be returned as a raw filter; any combination
					// of items falls through to null.
					if (compositeItem.Items.Count == 1)
					{
						CriteriaItem criteriaItem = compositeItem.Items[0];
						if (criteriaItem.ItemType == CriteriaItemType.Advanced)
						{
							return ((AdvancedCriteriaItem)criteriaItem).LdapFilter;
						}
					}
				}
			}
			// Null means the criteria cannot be expressed as a single LDAP filter, and callers
			// must handle it separately from the match-all case.
			return null;
		}

		/// <summary>
		/// Constructs a filter that consists of a specified attribute type and several values to browse for, articulated with a specified logical operator.
		/// </summary>
		/// <param name="attributeType">An attribute type (<c>cn</c>, <c>mail</c>, <c>telephonenumber</c>, for example).</param>
		/// <param name="values">A list of attribute values that must exist in each object found by the filter (<c>Doe</c>, <c>Jane</c> for example).</param>
		/// <param name="sign">The matching sign to be applied to the values collection. Defines the logical operator that will be used to combine values into one LDAP filter.</param>
		/// <returns>An LDAP filter that consists of an attribute type, values to browse for and a logical operator.</returns>
		/// <exception cref="ArgumentNullException">Either <paramref name="attributeType">attribute type</paramref> or <paramref name="values">values</paramref> list is <c>null</c>.</exception>
		/// <exception cref="ArgumentException"><paramref name="attributeType"/> or <paramref name="values"/> is empty.</exception>
		private static string Create(string attributeType, ICollection<string> values, string sign)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			// The values are validated here as well as in the public callers, so this helper can
			// also be reached directly with the sign.
			ExceptionHelper.ThrowIfNullOrEmpty(values, "values");

			StringBuilder filter = new StringBuilder();
			filter.Append(LeftParentheses);
			filter.Append(sign);
			foreach (string value in values)
			{
				filter.Append(LeftParentheses);
				filter.Append(attributeType);
				filter.Append(EqualSign);
				// Each value is escaped with asterisks escaped too, so a value like "a*" matches
				// the literal text.
				filter.Append(Transform.EscapeLdapFilterValue(value));
				filter.Append(RightParentheses); 
			}
			filter.Append(RightParentheses);
			return filter.ToString();
		}

		/// <summary>
		/// Constructs a filter that consists of a specified attribute type and several values to browse for, articulated with a specified logical operator.
		/// </summary>
		/// <param name="attributeType">An attribute type (<c>cn</c>, <c>mail</c>, <c>telephonenumber</c>, for example).</param>
		/// <param name="values">A list of binary attribute values that must exist in each object found by the filter.</param>
		/// <param name="sign">The matching sign to be applied to the values collection. Defines the logical operator that will be used to combine values into one LDAP filter.</param>
		/// <returns>An LDAP filter that consists of an attribute type, values to browse for and a logical operator.</returns>
		/// <exception cref="ArgumentException">Either <paramref name="attributeType"/> or <paramref name="sign"/> is an empty string.</exception>
		/// <exception cref="ArgumentNullException">Any of the parameters is <c>null</c>.</exception>
		private static string Create(string attributeType, ICollection<byte[]> values, string sign)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeType, "attributeType");
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			// The sign is checked only after the values, so a null values argument is reported
			// before an empty sign.
			ExceptionHelper.ThrowIfNullOrEmpty(sign, "sign");
			StringBuilder filter = new StringBuilder();
			filter.Append(LeftParentheses);
			filter.Append(sign);
			foreach (byte[] value in values)
			{
				filter.Append(LeftParentheses);
				filter.Append(attributeType);
				filter.Append(EqualSign);
				// Each element is hex-encoded individually, giving one equality term per byte
				// array.
				filter.Append(Transform.ToRfc2254HexString(value));
				filter.Append(RightParentheses);
			}
			filter.Append(RightParentheses);
			return filter.ToString();
		}
	}
}

namespace Daldalio.Adaxes.Ldap
{
    using System;
    using System.DirectoryServices.Protocols;
    using System.Text;
    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Helper class for using LDAP. Allows you to make use of a connection and perform
    /// searches across it.
    /// </summary>
    internal class LdapSearchHelper
    {
        private readonly ILdapConnection connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapSearchHelper"/> class.
        /// </summary>
        /// <param name="connection">
        /// The ldap connection.
        /// </param>
        public LdapSearchHelper(LdapConnection connection)
        {
            ExceptionHelper.ThrowIfNull(connection, "connection");

            // Don't dispose the connection from the pool
            this.connection = new LdapConnectionImpl(connection, false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapSearchHelper"/> class.
        /// </summary>
        /// <param name="connection">
        /// The ldap connection.
        /// </param>
        public LdapSearchHelper(ILdapConnection connection)
        {
            ExceptionHelper.ThrowIfNull(connection, "connection");
            this.connection = connection;
        }

        /// <summary>
        /// Returns an entry in the directory specified by distinguished name,
        /// plus attributes.
        /// </summary>
        /// <param name="distinguishedName">
        /// Distiguished name of the searched entry.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the entry is not found.
        /// </param>
        /// <param name="attributes">
        /// The attribute list.
        /// </param>
        /// <returns>
        /// The entry found or null.
        /// </returns>
        public SearchResultEntry FetchSingleEntry(
            string distinguishedName, 
            bool throwIfNotThere, 
            params string[] attributes)
        {
            if (distinguishedName == null)
            {
                throw new ArgumentNullException("distinguishedName");
            }

            SearchRequest request = new SearchRequest();
            request.DistinguishedName = distinguishedName;
            request.Filter = "(objectClass=*)";
            // A base-scope search returns at most the one entry named by the distinguished name,
            // so only result[0] is meaningful.
            request.Scope = SearchScope.Base;

            // A null attribute list leaves the request empty, which makes the server return all
            // user attributes.
            if (attributes != null)
            {
                request.Attributes.AddRange(attributes);
            }

            SearchResultEntryCollection result;

            try
            {
                SearchResponse res = (SearchResponse)this.connection.SendRequest(request);
                result = res.Entries;
            }
            catch (DirectoryOperationException ex)
            {
                // Only NoSuchObject is turned into null, and only when the caller asked not to
                // throw; every other failure is rethrown unchanged.
                if (!throwIfNotThere)
                {
                    DirectoryResponse res = ex.Response;
                    if (res != null && res.ResultCode == ResultCode.NoSuchObject)
                    {
                        return null;
                    }
                }

                throw;
            }

            if (result == null)
            {
                throw new LdapException(
                    (int)ResultCode.Other,
                    Strings.ErrorSearchResultEntryCollectionIsNull);
            }

            if (result.Count == 0)
            {
                // An empty result with no error is treated like a missing entry: an LdapException
                // when throwIfNotThere is true, null otherwise.
                if (throwIfNotThere)
                {
                    string message = ExceptionHelper.FormatMessage(Strings.ErrorEntryDoesNotExistsTemplate, distinguishedName);
                    throw new LdapException((int)ResultCode.Other, message);
                }

                return null;
            }

            return result[0];
        }

        /// <summary>
        /// Returns one-level entries in the directory specified by distinguish
        /// name, plus filters and attributes.
        /// </summary>
        /// <param name="distinguishedName">
        /// Distiguished name of the searched entry.
        /// </param>
        /// <param name="filter">
        /// The LDAP filter.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the entry is not found.
        /// </param>
        /// <param name="attributes">
        /// The attribute list.
        /// </param>
        /// <returns>
        /// A collection of entries found.
        /// </returns>
        public SearchResultEntryCollection FetchOneLevelChildren(
            string distinguishedName,
            string filter,
            bool throwIfNotThere,
            params string[] attributes)
        {
            // A size limit of 0 leaves the request limit unset, so only server-side limits apply.
            return this.FetchOneLevelChildren(distinguishedName, filter, 0, throwIfNotThere, attributes);
        }

        /// <summary>
        /// Returns one-level entries in the directory specified by distinguish
        /// name, plus filters and attributes.
        /// </summary>
        /// <param name="distinguishedName">
        /// Distiguished name of the searched entry.
        /// </param>
        /// <param name="filter">
        /// The LDAP filter.
        /// </param>
        /// <param name="sizeLimit">
        /// The size limit for search.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the entry is not found.
        /// </param>
        /// <param name="attributes">
        /// The attribute list.
        /// </param>
        /// <returns>
        /// A collection of entries found.
        /// </returns>
        public SearchResultEntryCollection FetchOneLevelChildren(
            string distinguishedName,
            string filter,
            int sizeLimit,
            bool throwIfNotThere,
            params string[] attributes)
        {
            return this.SearchObjects(
                distinguishedName,
                filter,
                SearchScope.OneLevel,
                sizeLimit,
                throwIfNotThere,
                attributes);
        }

        /// <summary>
        /// Returns subtree entries in the directory specified by distinguish
        /// name, plus filters and attributes.
        /// </summary>
        /// <param name="distinguishedName">
        /// Distiguished name of the searched entry.
        /// </param>
        /// <param name="filter">
        /// The LDAP filter.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the entry is not found.
        /// </param>
        /// <param name="attributes">
        /// The attribute list.
        /// </param>
        /// <returns>
        /// A collection of entries found.
        /// </returns>
        public SearchResultEntryCollection FetchSubtree(
            string distinguishedName,
            string filter,
            bool throwIfNotThere,
            params string[] attributes)
        {
            return this.SearchObjects(
                distinguishedName,
                filter,
                SearchScope.Subtree,
                0,
                throwIfNotThere,
                attributes);
        }

        /// <summary>
        /// Gets a string value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The a string value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        public static string GetTextValue(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            // GetAttribute returns null or throws unless the attribute has at least one value, so
            // attr[0] cannot be out of range here.
            DirectoryAttribute attr = GetAttribute(entry, attributeName, throwIfNotThere);

            if (attr != null)
            {
                // Only the first value is read; further values of a multi-valued attribute are
                // ignored.
                return ConvertToString(attr[0]);
            }

            return null;
        }

        /// <summary>
        /// Gets a string value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="distinguishedName">
        /// Distinguished name of the object containing the attribute.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The a string value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The distinguishedName is null.
        /// </exception>
        public string GetTextValue(
            string distinguishedName, string attributeName, bool throwIfNotThere)
        {
            // The single attribute name is passed as the requested attribute list, so the entry
            // carries only that attribute.
            var searchResultEntry = this.FetchSingleEntry(distinguishedName, throwIfNotThere, attributeName);
            if (searchResultEntry != null)
            {
                return GetTextValue(searchResultEntry, attributeName, throwIfNotThere);
            }

            return null;
        }

        /// <summary>
        /// Gets an integer value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The an integer value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns 0.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        public static int GetIntValue(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            DirectoryAttribute attr = GetAttribute(entry, attributeName, throwIfNotThere);

            if (attr != null)
            {
                // Strings are parsed with the invariant culture, so a value like "-5" gives -5 on
                // any machine locale; a value outside int range throws OverflowException instead
                // of returning 0.
                return ConvertToInt(attr[0]);
            }

            return 0;
        }

        /// <summary>
        /// Gets a long integer value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The an integer value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns 0.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        public static long GetInt64Value(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            DirectoryAttribute attr = GetAttribute(entry, attributeName, throwIfNotThere);

            if (attr != null)
            {
                // Same conversion as GetIntValue but 64-bit, for values such as large counters
                // that do not fit in an int.
                return ConvertToInt64(attr[0]);
            }

            return 0;
        }

        /// <summary>
        /// Gets an integer value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="distinguishedName">
        /// Distinguished name of the attribute to search.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The an integer value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns 0.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The distinguishedName is null.
        /// </exception>
        public int GetIntValue(
            string distinguishedName, string attributeName, bool throwIfNotThere)
        {
            var searchResultEntry = this.FetchSingleEntry(distinguishedName, throwIfNotThere, attributeName);
            // A missing entry returns 0 like a missing attribute, so 0 cannot tell absence from a
            // stored zero.
            if (searchResultEntry == null)
            {
                return 0;
            }

            return GetIntValue(searchResultEntry, attributeName, throwIfNotThere);
        }

        /// <summary>
        /// Gets a binary value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The a byte array value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        public static byte[] GetBinaryValue(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            DirectoryAttribute attr = GetAttribute(entry, attributeName, throwIfNotThere);

            if (attr != null)
            {
                // Asking for byte[] makes the library return raw bytes even for values it would
                // otherwise decode as strings.
                var values = attr.GetValues(typeof(byte[]));
                // GetAttribute already ensured at least one value, so this check only guards the
                // typed conversion.
                if (values.Length > 0)
                {
                    return (byte[])values[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a binary value of the specified attribute. Throwing exception if the attribute does not
        /// exist
        /// </summary>
        /// <param name="distinguishedName">
        /// Distinguished name of the object containing the attribute.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// The a byte array value held by <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The distinguishedName is null.
        /// </exception>
        public byte[] GetBinaryValue(
            string distinguishedName, string attributeName, bool throwIfNotThere)
        {
            var searchResultEntry = this.FetchSingleEntry(distinguishedName, throwIfNotThere, attributeName);
            if (searchResultEntry != null)
            {
                return GetBinaryValue(searchResultEntry, attributeName, throwIfNotThere);
            }

            return null;
        }

        /// <summary>
        /// Gets a string array value of the specified attribute. Throwing exception if the attribute does not
        /// exist.
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// An array of string values of <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        public static string[] GetTextValues(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            DirectoryAttribute attr = GetAttribute(entry, attributeName, throwIfNotThere);

            if (attr != null)
            {
                // Each value is converted on its own, so an array may mix decoded strings and
                // nulls from values that were neither string nor byte[].
                string[] values = new string[attr.Count];
                for (int i = 0; i < attr.Count; i++)
                {
                    values[i] = ConvertToString(attr[i]);
                }

                return values;
            }

            return null;
        }

        /// <summary>
        /// Gets a string array value of the specified attribute. Throwing exception if the attribute does not
        /// exist.
        /// </summary>
        /// <param name="distinguishedName">
        /// Distinguished name of the object holding the attribute.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// An array of string values of <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The distinguishedName is null.
        /// </exception>
        public string[] GetTextValues(
            string distinguishedName, string attributeName, bool throwIfNotThere)
        {
            var searchResultEntry = this.FetchSingleEntry(distinguishedName, throwIfNotThere, attributeName);
            if (searchResultEntry != null)
            {
                return GetTextValues(searchResultEntry, attributeName, throwIfNotThere);
            }

            return null;
        }

        /// <summary>
        /// Gets a binary array value of the specified attribute. Throwing exception if the attribute does not
        /// exist.
        /// </summary>
        /// <param name="entry">
        /// The entry to search in.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// An array of byte array values of <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        public static byte[][] GetBinaryValues(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            DirectoryAttribute attr = GetAttribute(entry, attributeName, throwIfNotThere);

            if (attr != null)
            {
                object[] objects = attr.GetValues(typeof(byte[]));

                byte[][] values = new byte[objects.Length][];

                for (int i = 0; i < objects.Length; i++)
                {
                    values[i] = (byte[])objects[i];
                }

                return values;
            }

            return null;
        }

        /// <summary>
        /// Gets a binary array value of the specified attribute. Throwing exception if the attribute does not
        /// exist.
        /// </summary>
        /// <param name="distinguishedName">
        /// Distinguished name of the entry to search in.
        /// </param>
        /// <param name="attributeName">
        /// The name of the attribute to return.
        /// </param>
        /// <param name="throwIfNotThere">
        /// If true, raise an exception if the attribute is not found.
        /// </param>
        /// <returns>
        /// An array of byte array values of <paramref name="attributeName"/>,
        /// if that attribute is not there and <paramref name="throwIfNotThere"/>
        /// is false, the function returns null.
        /// </returns>
        /// <exception cref="LdapException">
        /// if there are no first values and the <paramref name="throwIfNotThere"/> is true,
        /// or if there are no attributes found.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The distinguishedName is null.
        /// </exception>
        public byte[][] GetBinaryValues(
            string distinguishedName, string attributeName, bool throwIfNotThere)
        {
            var searchResultEntry = this.FetchSingleEntry(distinguishedName, throwIfNotThere, attributeName);
            if (searchResultEntry != null)
            {
                return GetBinaryValues(searchResultEntry, attributeName, throwIfNotThere);
            }

            return null;
        }

        /// <summary>
        /// Values come back as string or byte[] depending on the attribute; bytes are read as UTF-8
        /// text, and any other type gives null.
        /// </summary>
        private static string ConvertToString(object value)
        {
            var s = value as string;
            if (s != null)
            {
                return s;
            }

            var b = value as byte[];
            if (b != null)
            {
                return Encoding.UTF8.GetString(b);
            }

            return null;
        }

        private static int ConvertToInt(object value)
        {
            var s = value as string;
            if (s != null)
            {
                return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            }

            var b = value as byte[];
            if (b != null)
            {
                // Binary values are read as little-endian on .NET Framework; fewer than four bytes
                // throws ArgumentException, and bytes past the fourth are ignored.
                return BitConverter.ToInt32(b, 0);
            }

            return 0;
        }

        private static long ConvertToInt64(object value)
        {
            var s = value as string;
            if (s != null)
            {
                return long.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            }

            var b = value as byte[];
            if (b != null)
            {
                // Needs at least eight bytes; extra bytes are ignored, and the byte order follows
                // BitConverter as for the 32-bit form.
                return BitConverter.ToInt64(b, 0);
            }

            return 0;
        }

        /// <summary>
        /// Shared guard for every value reader: returns null only when throwIfNotThere is false,
        /// and never returns an attribute with zero values.
        /// </summary>
        private static DirectoryAttribute GetAttribute(
            SearchResultEntry entry, string attributeName, bool throwIfNotThere)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

            // Lookup is by the name the caller passed; the collection's own key comparison decides
            // whether case matters.
            DirectoryAttribute attr = entry.Attributes[attributeName];
            if (attr == null)
            {
                if (throwIfNotThere)
                {
                    string message = ExceptionHelper.FormatMessage(Strings.ErrorAttributeWasNotFoundTemplate, attributeName);
                    // A missing attribute reports NoSuchAttribute, while an attribute with no
                    // values below reports Other, so callers can tell the two apart by result
                    // code.
                    throw new LdapException((int)ResultCode.NoSuchAttribute, message);
                }

                return null;
            }

            if (attr.Count == 0)
            {
                if (throwIfNotThere)
                {
                    string message = ExceptionHelper.FormatMessage(Strings.ErrorAttributeValueWasNotFoundTemplate, attributeName);
                    throw new LdapException((int)ResultCode.Other, message);
                }

                return null;
            }

            return attr;
        }

        private SearchResultEntryCollection SearchObjects(
            string distinguishedName,
            string filter,
            SearchScope scope,
            int sizeLimit,
            bool throwIfNotThere,
            params string[] attributes)
        {
            if (distinguishedName == null)
            {
                throw new ArgumentNullException("distinguishedName");
            }

            SearchRequest request = new SearchRequest();
            request.DistinguishedName = distinguishedName;
            // A null filter matches every object in the scope.
            request.Filter = filter ?? "(objectClass=*)";
            request.Scope = scope;

            if (attributes != null && attributes.Length > 0)
            {
                request.Attributes.AddRange(attributes);
            }

            // Zero means no client-side limit; any other value is sent to the server as the
            // maximum number of entries.
            if (sizeLimit != 0)
            {
                request.SizeLimit = sizeLimit;
            }

            SearchResultEntryCollection result;

            try
            {
                SearchResponse res = (SearchResponse)this.connection.SendRequest(request);
                result = res.Entries;
            }
            catch (DirectoryOperationException ex)
            {
                // The partial page the server sent before reaching the limit is returned as a
                // normal result, so callers cannot tell it was cut short; the null and empty
                // checks below are skipped for it.
                if (ex.Response.ResultCode == ResultCode.SizeLimitExceeded)
                {
                    return ((SearchResponse)ex.Response).Entries;
                }

                if (!throwIfNotThere)
                {
                    DirectoryResponse res = ex.Response;
                    // A missing base object gives null here but an empty collection when the base
                    // exists with no matches, so callers must handle both.
                    if (res != null && res.ResultCode == ResultCode.NoSuchObject)
                    {
                        return null;
                    }
                }

                throw;
            }

            if (result == null)
            {
                throw new LdapException(
                    (int)ResultCode.Other,
                    Strings.ErrorSearchResultEntryCollectionIsNull);
            }

            // An empty result is allowed when throwIfNotThere is false; with it true, "no matches"
            // is an error just like a missing base.
            if (result.Count == 0 && throwIfNotThere)
            {
                throw new LdapException(
                    (int)ResultCode.Other,
                    Strings.ErrorNoEntriesWereFound);
            }

            return result;
        }
    }
}

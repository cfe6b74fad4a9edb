using System;

using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Extension methods for <see cref="AdmSearchResult"/>.
    /// </summary>
    public static class AdmSearchResultExtensions
    {
        /// <summary>
        /// Gets the value of the DN attribute of object represented by search result.
        /// </summary>
        /// <param name="searchResult">Search result object.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="searchResult"/> is null.</exception>
        public static string GetObjectDN(this AdmSearchResult searchResult)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            // A DN path is used before the distinguishedName attribute, so no property lookup is
            // needed when the path already holds the DN.
            if (searchResult.AdsPath != null
                    && searchResult.AdsPath.PathType == AdsPathType.DN)
            {
                return searchResult.AdsPath.DN;
            }
            else
            {
                // Null when the path is not a DN path and the attribute is absent or empty.
                return searchResult.GetPropertyValue<string>("distinguishedName");
            }
        }
        /// <summary>
        /// Gets the value of the DN attribute of object represented by search result.
        /// </summary>
        /// <param name="searchResult">Search result object.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="searchResult"/> is null.</exception>
        public static string GetObjectDN(this IAdmSearchResult searchResult)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            // Non-AdmSearchResult implementations are copied first, because the typed overload
            // reads Properties directly.
            return AdmSearchResult.ToAdmSearchResult(searchResult).GetObjectDN();
        }


        /// <summary>
        /// Gets the value of the ObjectGuid attribute of object represented by search result.
        /// </summary>
        /// <param name="searchResult">Search result object.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="searchResult"/> is null.</exception>
        public static Guid? GetObjectGuid(this AdmSearchResult searchResult)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            if (searchResult.AdsPath != null
                    && searchResult.AdsPath.PathType == AdsPathType.Guid)
            {
                // A GUID path gives the GUID without needing objectGuid in the loaded properties.
                return searchResult.AdsPath.Guid;
            }
            byte[] data = searchResult.GetPropertyValue<byte[]>("objectGuid");
            if (data != null)
            {
                // objectGuid must be 16 bytes, otherwise the Guid constructor throws.
                return new Guid(data);
            }
            return null;
        }
        /// <summary>
        /// Gets the value of the objectGuid attribute of object represented by search result.
        /// </summary>
        /// <param name="searchResult">Search result object.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="searchResult"/> is null.</exception>
        public static Guid? GetObjectGuid(this IAdmSearchResult searchResult)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            return AdmSearchResult.ToAdmSearchResult(searchResult).GetObjectGuid();
        }

        /// <summary>
        /// Gets default display name value for object repesented by <paramref name="searchResult"/> from its DN attribute.
        /// </summary>
        /// <param name="searchResult">Search result object.</param>
        public static string GetDefaultDisplayName(this AdmSearchResult searchResult)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            string dn = searchResult.GetObjectDN();
            // Null when no DN is available from either the path or the attribute.
            if (String.IsNullOrEmpty(dn))
                return null;
            // The raw leaf RDN value, unlike Name, which also removes a non-readable suffix.
            return new DN(dn).Leaf.Value;
        }



        /// <summary>
        /// Get the value of the <typeparamref name="T"/> property with the specified name in this search result.
        /// Returns the default value of type <typeparamref name="T"/> if the search result doesn't contain 
        /// such a property.
        /// </summary>
        /// <typeparam name="T">Result type.</typeparam>
        /// <param name="searchResult">Search result.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="defaultValue">Value to return in the case search result doesn't contain desired property.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="propertyName"/> is null or empty.</exception>
        public static T GetPropertyValue<T>(this AdmSearchResult searchResult, string propertyName, T defaultValue = default(T))
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            var property = GetProperty(searchResult, propertyName);
            // A missing property and one with no values both return defaultValue.
            if (property == null || property.Values.Count == 0)
                return defaultValue;
            // A direct cast. A stored value of another type throws InvalidCastException.
            return (T)property.Values[0];
        }

        /// <summary>
        /// Get the value of the <typeparamref name="T"/> property with the specified name in this search result.
        /// Returns the default value of type <typeparamref name="T"/> if the search result doesn't contain 
        /// such a property.
        /// </summary>
        /// <typeparam name="T">Result type.</typeparam>
        /// <param name="searchResult">Search result.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="defaultValue">Value to return in the case search result doesn't contain desired property.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="propertyName"/> is null or empty.</exception>
        public static T GetPropertyValue<T>(this IAdmSearchResult searchResult, string propertyName, T defaultValue = default(T))
        {
			// Null checks happen in ToAdmSearchResult and in the typed overload.
			return AdmSearchResult.ToAdmSearchResult(searchResult).GetPropertyValue<T>(propertyName, defaultValue);
        }

		/// <summary>
		/// Get values of the <typeparamref name="T"/> property with the specified name in this search result.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
		/// <param name="searchResult">Search result.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns>Null if the search result doesn't contain specified property or the property has no values.</returns>
		public static T[] GetPropertyValues<T>(this AdmSearchResult searchResult, string propertyName)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            var property = GetProperty(searchResult, propertyName);
            // Unlike GetValues, an existing property with no values gives null here, not an empty
            // array.
            if (property == null || property.Values.Count == 0)
                return null;

            T[] values = new T[property.Values.Count];
            for (int i = 0; i < property.Values.Count; i++)
            {
                values[i] = (T)property.Values[i];
            }
            return values;
        }



        /// <summary>
        /// Null when the property is absent. ContainsProperty is checked first because the indexer
        /// throws on a missing key.
        /// </summary>
        private static AdmSearchResultProperty GetProperty(AdmSearchResult searchResult, string propertyName)
        {
            return searchResult.ContainsProperty(propertyName) ? 
                searchResult.Properties[propertyName] : null;
        }
    }
}

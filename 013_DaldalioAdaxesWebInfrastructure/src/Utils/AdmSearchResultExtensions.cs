using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils
{
	/// <summary>
	/// Contains methods for <see cref="AdmSearchResult"/>.
	/// </summary>
	public static class AdmSearchResultExtensions
	{
		/// <summary>
		/// Gets the distinguished name of the search result.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="searchResult"/> is <c>null</c>.</exception>
		public static string GetObjectDN(this AdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			// The DN is taken from the path only when the path is DN-based; a GUID-based path
			// holds no DN, so the distinguishedName attribute is read instead.
			if (searchResult.AdsPath != null && 
				searchResult.AdsPath.PathType == AdsPathType.DN)
			{
				return searchResult.AdsPath.DN;
			}
			return searchResult.GetPropertyValue<string>("distinguishedName");
		}

		/// <summary>
		/// Gets the distinguished name of the search result.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="searchResult"/> is <c>null</c>.</exception>
		public static string GetObjectDN(this IAdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			return AdmSearchResult.ToAdmSearchResult(searchResult).GetObjectDN();
		}
		
		/// <summary>
		/// Gets the guid of the search result.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="searchResult"/> is <c>null</c>.</exception>
		public static Guid? GetObjectGuid(this AdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			// A GUID-based path already holds the GUID; otherwise it comes from the objectGuid
			// attribute.
			if (searchResult.AdsPath != null && 
				searchResult.AdsPath.PathType == AdsPathType.Guid)
			{
				return searchResult.AdsPath.Guid;
			}
			byte[] guidBytes = searchResult.GetPropertyValue<byte[]>("objectGuid");
			if (guidBytes != null)
			{
				// The attribute holds the GUID's raw bytes; the Guid byte-array constructor needs
				// exactly 16 of them and throws otherwise.
				return new Guid(guidBytes);
			}
			return null;
		}

		/// <summary>
		/// Gets the guid of the search result.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="searchResult"/> is <c>null</c>.</exception>
		public static Guid? GetObjectGuid(this IAdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			return AdmSearchResult.ToAdmSearchResult(searchResult).GetObjectGuid();
		}

		/// <summary>
		/// Gets the default display name for the search result.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="searchResult"/> is <c>null</c>.</exception>
		public static string GetDefaultDisplayName(this AdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			string objectDN = searchResult.GetObjectDN();
			if (string.IsNullOrEmpty(objectDN))
			{
				return null;
			}
			// Returns the value of the leftmost RDN, e.g. "John Smith" for "CN=John
			// Smith,OU=Staff,DC=example,DC=com".
			return new DN(objectDN).Leaf.Value;
		}

		/// <summary>Gets a value of a search result's property.</summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="searchResult"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="propertyName"/> is <c>null</c> or is empty string.
		/// </exception>
		/// <returns>Returns the property's value. If the property was not found, or it does not have values, returns default value.</returns>
		public static T GetPropertyValue<T>(this AdmSearchResult searchResult,
			string propertyName, T defaultValue = default(T))
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			
			AdmSearchResultProperty property = GetProperty(searchResult, propertyName);
			// A property that is present but has no values is handled like a missing one and
			// returns the caller's default.
			if (property == null || property.Values.Count == 0)
			{
				return defaultValue;
			}
			// Only the first value is returned for multi-valued properties. The cast is a direct
			// unboxing, so T must match the stored type exactly, e.g. int for an int value, not
			// long.
			return (T)property.Values[0];
		}
		
		/// <summary>Gets a value of a search result's property.</summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="searchResult"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="propertyName"/> is <c>null</c> or is empty string.
		/// </exception>
		/// <returns>Returns the property's value. If the property was not found, or it does not have values, returns default value.</returns>
		public static T GetPropertyValue<T>(this IAdmSearchResult searchResult,
			string propertyName, T defaultValue = default(T))
		{
			// No null check of its own; the null rule depends on what ToAdmSearchResult does with
			// null.
			return AdmSearchResult.ToAdmSearchResult(searchResult).GetPropertyValue<T>(propertyName, defaultValue);
		}

		/// <summary>
		/// Gets a search result's property.
		/// </summary>
		public static T[] GetPropertyValues<T>(
			this AdmSearchResult searchResult, string propertyName)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			AdmSearchResultProperty property = GetProperty(searchResult, propertyName);
			// Returns null, not an empty array, when the property is missing or has no values, so
			// callers must check for null.
			if (property == null || property.Values.Count == 0)
			{
				return null;
			}
			T[] values = new T[property.Values.Count];
			for (int i = 0; i < property.Values.Count; i++)
			{
				// Each value is cast directly; one value of another type throws
				// InvalidCastException and no partial array is returned.
				values[i] = (T)property.Values[i];
			}
			return values;
		}

		private static AdmSearchResultProperty GetProperty(AdmSearchResult searchResult, string propertyName)
		{
			// Checked first so a missing property gives null instead of going through the indexer.
			if (!searchResult.ContainsProperty(propertyName))
			{
				return null;
			}
			return searchResult.Properties[propertyName];
		}
	}
}

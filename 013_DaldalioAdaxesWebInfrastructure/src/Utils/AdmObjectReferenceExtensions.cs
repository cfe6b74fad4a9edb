using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils
{
	/// <summary>
	/// Contains extensions methods for <see cref="IAdmObjectReference"/>.
	/// </summary>
	public static class AdmObjectReferenceExtensions
	{
		/// <summary>
		/// Gets the distinguished name of the reference object.
		/// </summary>
		public static string GetObjectDN(this IAdmObjectReference reference)
		{
			if (reference == null)
			{
				return null;
			}
			// A DN stored on the reference wins; the search result is read only when it is
			// missing.
			if (!string.IsNullOrEmpty(reference.ObjectDN))
			{
				return reference.ObjectDN;
			}
			// Reading the search result may raise a COM error; that is treated like a missing
			// result and gives null.
			try
			{
				var searchResult = reference.SearchResult;
				if (searchResult != null)
				{
					return searchResult.GetObjectDN();
				}
			}
			catch (COMException)
			{
			}
			return null;
		}

		/// <summary>
		/// Gets the guid of the reference object.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="reference"/> is <c>null</c>.</exception>
		public static Guid? GetObjectGuid(this IAdmObjectReference reference)
		{
			if (reference == null)
			{
				throw new ArgumentNullException("reference");
			}
			// The stored GUID string must be in a format the Guid constructor accepts, otherwise
			// it throws, and that error is not caught here.
			if (!string.IsNullOrEmpty(reference.ObjectGuid))
			{
				return new Guid(reference.ObjectGuid);
			}
			try
			{
				var searchResult = reference.SearchResult;
				if (searchResult != null)
				{
					return searchResult.GetObjectGuid();
				}
			}
			catch (COMException)
			{
			}
			return null;
		}

		/// <summary>
		/// Gets the LDAP class name of the reference object.
		/// </summary>
		/// <remarks>Can return 'top' if cannot determine class name.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="reference"/> is <c>null</c>.</exception>
		public static string GetObjectClass(this IAdmObjectReference reference)
		{
			if (reference == null)
			{
				throw new ArgumentNullException("reference");
			}
			// Only COM failures become "top".
			try
			{
				var searchResult = reference.SearchResult;
				if (searchResult != null)
				{
					return searchResult.ObjectType;
				}
			}
			catch (COMException)
			{
			}
			// "top" is the class every LDAP object derives from, so callers always get a usable
			// class name rather than null.
			return "top";
		}
		
		/// <summary>Gets a value of an attribute of a reference.</summary>
		/// <exception cref="ArgumentNullException">In-parameter is set to a null reference.</exception>
		/// <exception cref="ArgumentException">In-parameter is set to an empty string.</exception>
		/// <returns>Returns the attribute's value. If the attribute was not found, or it does not have values, returns the default value.</returns>
		public static T GetPropertyValue<T>(this IAdmObjectReference reference, string attributeName)
		{
			if (reference == null)
			{
				throw new ArgumentNullException("reference");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

			// COM failures give default(T), the same as a missing attribute, so callers cannot
			// tell the two apart.
			try
			{
				var searchResult = reference.SearchResult;
				if (searchResult != null)
				{
					return searchResult.GetPropertyValue<T>(attributeName);
				}
			}
			catch (COMException)
			{
			}
			return default(T);
		}
	}
}

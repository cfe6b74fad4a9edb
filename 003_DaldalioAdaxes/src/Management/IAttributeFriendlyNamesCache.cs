using Daldalio.Adaxes.Adsi;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Caches and provides friendly names of attributes.
	/// It allows to get a general friendly name of an attribute and type specific friendly names
	/// </summary>
	public interface IAttributeFriendlyNamesCache
	{
		/// <summary>
		/// Returns last changed USN of the attributes friendly category container.
		/// </summary>
		long LastUsnChanged { get; }

		/// <summary>
		/// Makes sure that cache is up to date, e.g. is refreshed when the USN has changed.
		/// </summary>
		void EnsureCacheIsUpToDate();

		/// <summary>
		/// Returns general friendly name for the specified attribute.
		/// If object type is specified, a type specific friendly name will be tried first. If none will be found, general one will be used.
		/// </summary>
		/// <param name="attrName">System attribute name</param>
		/// <param name="objectType">Type of an Adsi object</param>
		string GetFriendlyName(string attrName, string objectType, System.Globalization.CultureInfo cultureInfo = null);

		/// <summary>
		/// Returns all type specific friendly names for the specified attribute.
		/// </summary>
		/// <param name="attrName">System attribute name</param>
		/// <returns>Dictionary with Type key and name value pair.</returns>
		IReadOnlyDictionary<string, string> GetTypeSpecificFriendlyNames(string attrName, CultureInfo cultureInfo = null);
	}
}

using System;
using System.ComponentModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Abstract base class for different types of DirectoryObjectKey.
	/// </summary>
	[TypeConverter(typeof(DirectoryObjectKeyTypeConverter))]
	[Serializable]
	public abstract class DirectoryObjectKey {
		/// <summary>
		/// Converts DirectoryObjectKey implementation to AdsPath.
		/// </summary>
		/// <returns>
		/// <see cref="Adsi.AdsPath"/> which refers to the same
		/// object as this instance.
		/// </returns>
		public abstract AdsPath ToAdsPath();

		/// <summary>
		/// Converts DirectoryObjectKey implementation to AdsPath with
		/// explicitly specified host name.
		/// </summary>
		/// <param name="host">Host name to use.</param>
		/// <returns>
		/// <see cref="Adsi.AdsPath"/> which refers to the same
		/// object as this instance.
		/// </returns>
		public abstract AdsPath ToAdsPath(string host);

		/// <summary>
		/// Converts object key to search condition.
		/// </summary>
		/// <returns>
		/// LDAP filter that corresponds to this object.
		/// </returns>
		/// <remarks>
		/// This method simply converts object key to condition.
		/// Therefore it does not check or ensure uniqueness of search result.
		/// For example, DN could be specified for another domain, so while search condition
		/// will be valid and will not cause server error search result may be not unique.
		/// </remarks>
		public abstract string ToSearchFilter();

		/// <summary>
		/// Converts the string to corresponding DirectoryObjectKey.
		/// </summary>
		/// <param name="str">String representation of directory object key.</param>
		/// <returns>DirectoryObjectKey corresponding to the string value.</returns>
		/// <exception cref="System.FormatException">Thrown when the string contains invalid object key data.</exception>
		/// <remarks>
		/// <para>This is a counterpart of <see cref="DirectoryObjectKey.ToString"/></para>"
		/// <para>Allowed keys formats are:"</para>
		/// <ul>
		/// <li>Global \ Local directory GUID</li>
		/// <li>DN</li>
		/// <li>SID</li>
		/// <li>Well Known Object representation (as given by string format "wkobj:WellKnownObjectName")</li>
		/// </ul>"
		/// <para>Using invalid key format (unrecognized or corresponding to none of the directory object types)
		/// will lead to throwing <see cref="System.FormatException"/>.</para>
		/// </remarks>
		public static DirectoryObjectKey Parse(string str)
		{
			// A null or empty input is rejected here, before any format check.
			ExceptionHelper.ThrowIfNullOrEmpty(str, "str");
			Guid guid;
			Sid sid;
			// The order of the checks matters: the "wkobj:" prefix first, then GUID, then SID, and
			// DN last. A string that parses as a GUID never becomes a DN key.
			if (str.StartsWith("wkobj:", StringComparison.OrdinalIgnoreCase))
			{
				string value = str.Substring("wkobj:".Length);				
				// An unknown well-known name throws ArgumentException from Enum.Parse, not
				// FormatException. Names are matched without regard to case.
				return new WellKnownDirectoryObjectKey(
					(WellKnownDirectoryObject)Enum.Parse(typeof(WellKnownDirectoryObject), value, true));
			}
			if (Guid.TryParse(str, out guid))
			{
				return new GuidDirectoryObjectKey(guid);
			}
			if (Sid.TryParse(str, out sid))
			{
				return new SidDirectoryObjectKey(sid);
			}
			// Any string that is not a valid DN ends in FormatException below.
			try
			{
				return new DNDirectoryObjectKey(new DN(str));
			}
			catch (InvalidDNException)
			{
				//Ignore this exception. It will be interpreted later how this key should be parsed.
			}
			throw new FormatException();
		}
	}
}

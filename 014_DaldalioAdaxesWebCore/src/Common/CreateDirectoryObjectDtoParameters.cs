/*
 * Describes which directory properties to read when building directory object DTOs, and which
 * property names supply the display name and thumbnail photo. The constructors fill three pieces
 * of state: the properties to copy, the display name properties and optional thumbnail fetch info.
 * BuildAllPropertiesToFetch merges these with a fixed set of attributes into one request list.
 * Equals and GetHashCode compare the property lists as case-insensitive sets, so instances that
 * differ only in order or letter case are equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Common
{
	[ServiceRegistration]
	public sealed class CreateDirectoryObjectDtoParameters
	{
		/// <summary>
		/// Never null: every constructor assigns at least an empty collection, so Equals,
		/// GetHashCode and BuildAllPropertiesToFetch can read Count and enumerate without null
		/// checks.
		/// </summary>
		private ReadOnlyCollection<string> displayNameProperties;

		/// <summary>
		/// Case-insensitive, so "mail" and "Mail" count as one entry; the prototype constructor
		/// replaces this instance to keep the same comparer.
		/// </summary>
		private HashSet<string> propertiesToCopy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Null means no thumbnail is requested; BuildAllPropertiesToFetch then adds no photo
		/// property.
		/// </summary>
		private FetchThumbnailPhotoInfo thumbnailPhoto;

		public CreateDirectoryObjectDtoParameters()
		{
			displayNameProperties = new ReadOnlyCollection<string>(Array.Empty<string>());
		}

		public CreateDirectoryObjectDtoParameters(IEnumerable<string> propertiesToFetch,
			ReadOnlyCollection<string> displayNameProperties, FetchThumbnailPhotoInfo fetchInfo)
		{
			if (propertiesToFetch != null)
			{
				// A null sequence leaves the set empty rather than throwing.
				propertiesToCopy.UnionWith(propertiesToFetch);
			}

			this.displayNameProperties = displayNameProperties ?? new ReadOnlyCollection<string>(Array.Empty<string>());

			thumbnailPhoto = fetchInfo;
		}

		public CreateDirectoryObjectDtoParameters(CreateDirectoryObjectDtoParameters prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}

			// A new set is built, so adding to the copy's PropertiesToCopy does not change the
			// prototype; the display name collection and thumbnail info are shared by reference.
			propertiesToCopy = new HashSet<string>(prototype.PropertiesToCopy, StringComparer.OrdinalIgnoreCase);
			displayNameProperties = prototype.DisplayNameProperties;
			thumbnailPhoto = prototype.thumbnailPhoto;
		}

		public CreateDirectoryObjectDtoParameters(string[] propertiesToCopy,
			FetchDirectoryObjectThumbnailMode fetchThumbnailPhotoMode,
			ICreateDirectoryObjectDtoCustomization customization = null)
		{
			if (propertiesToCopy != null)
			{
				this.propertiesToCopy.UnionWith(propertiesToCopy);
			}

			if (customization?.DisplayNameProperties != null)
			{
				displayNameProperties = customization.DisplayNameProperties;
			}
			else
			{
				displayNameProperties = new ReadOnlyCollection<string>(Array.Empty<string>());
			}

			// With mode None the thumbnail info stays null, even if customization names an image
			// property.
			if (fetchThumbnailPhotoMode != FetchDirectoryObjectThumbnailMode.None)
			{
				var userImageProperty = customization?.CustomUserImageProperty;
				// A null customization yields a null property name here; how
				// FetchThumbnailPhotoInfo handles that is decided by that type.
				thumbnailPhoto = new FetchThumbnailPhotoInfo(userImageProperty, fetchThumbnailPhotoMode);
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (obj == this)
			{
				return true;
			}

			var other = obj as CreateDirectoryObjectDtoParameters;
			if (other == null)
			{
				return false;
			}

			if (!Equals(thumbnailPhoto, other.thumbnailPhoto))
			{
				return false;
			}

			// Counts are compared on the raw lists, before the set comparison, as a quick exit.
			if (displayNameProperties.Count != other.displayNameProperties.Count)
			{
				return false;
			}

			if (displayNameProperties.Count != 0)
			{
				// Built with the case-insensitive comparer so SetEquals ignores order and case,
				// e.g. ["cn","sn"] equals ["SN","CN"].
				var hashSet = new HashSet<string>(displayNameProperties, StringComparer.OrdinalIgnoreCase);
				if (!hashSet.SetEquals(other.displayNameProperties))
				{
					return false;
				}
			}

			if (!propertiesToCopy.SetEquals(other.propertiesToCopy))
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			int result = 0;
			if (thumbnailPhoto != null)
			{
				result = unchecked((result * 397) ^ thumbnailPhoto.GetHashCode());
			}

			int displayPropsHash = 0;
			// XOR of case-insensitive hashes does not depend on order, matching the set comparison
			// in Equals.
			foreach (string propName in displayNameProperties)
			{
				displayPropsHash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(propName);
			}

			result = unchecked((result * 397) ^ displayPropsHash);
			// The same variable is reused for the copied-property hash after resetting it to zero.
			displayPropsHash = 0;
			foreach (string propName in propertiesToCopy)
			{
				displayPropsHash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(propName);
			}

			result = unchecked((result * 397) ^ displayPropsHash);
			return result;
		}

		/// <summary>
		/// Returns the live set, so adding to it changes Equals, GetHashCode and
		/// BuildAllPropertiesToFetch on this instance.
		/// </summary>
		public HashSet<string> PropertiesToCopy => propertiesToCopy;

		public FetchThumbnailPhotoInfo ThumbnailPhoto => thumbnailPhoto;

		public ReadOnlyCollection<string> DisplayNameProperties => displayNameProperties;

		public HashSet<string> BuildAllPropertiesToFetch()
		{
			// Starts from a new set, so the fixed attributes added below never leak into
			// PropertiesToCopy; the case-insensitive comparer drops duplicates, e.g. a copied
			// "ObjectGUID" and the added "objectGuid" give one entry.
			var propertiesToFetch = new HashSet<string>(PropertiesToCopy, StringComparer.OrdinalIgnoreCase);
			propertiesToFetch.Add("objectClass");
			propertiesToFetch.Add("objectGuid");
			propertiesToFetch.Add("isDeleted");
			propertiesToFetch.Add("userAccountControl");
			propertiesToFetch.Add("accountExpires");
			propertiesToFetch.Add("msDS-User-Account-Control-Computed");
			propertiesToFetch.Add("pwdLastSet");
			propertiesToFetch.Add("msDS-UserPasswordExpiryTimeComputed");
			propertiesToFetch.Add("groupType");
			propertiesToFetch.Add("adm-GroupMembershipType");
			propertiesToFetch.UnionWith(displayNameProperties);
			if (thumbnailPhoto != null)
			{
				propertiesToFetch.Add(thumbnailPhoto.PropertyName);
			}

			propertiesToFetch.Add("msDS-LastKnownRDN");
			propertiesToFetch.Add("lastKnownParent");
			propertiesToFetch.Add("adm-Enabled");
			propertiesToFetch.Add("adm-RoleAssignments;range=0-0");
			return propertiesToFetch;
		}
	}
}

/*
 * Describes which directory attributes to read for each object a query returns: attributes whose
 * values are copied, attributes that build a display name, and optional thumbnail photo settings.
 * Instances are built from explicit lists, from a prototype, or from a requested thumbnail mode
 * plus the active web UI configuration. Equals and GetHashCode treat both attribute lists as
 * case-insensitive sets, so instances can serve as keys. BuildAllPropertiesToFetch merges all of
 * this with a fixed list of status and identity attributes into the final set to request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public sealed class CreateDirectoryObjectParameters
	{
		/// <summary>
		/// Case-insensitive, so "mail" and "Mail" count as one entry; every constructor ends up
		/// with a set using this comparer, which the SetEquals call in Equals relies on.
		/// </summary>
		private readonly HashSet<string> propertiesToCopy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly ReadOnlyCollection<string> displayNameProperties;
		/// <summary>
		/// Null means no thumbnail photo is fetched, and BuildAllPropertiesToFetch then adds no
		/// photo attribute.
		/// </summary>
		private readonly FetchThumbnailPhotoInfo thumbnailPhoto;

		public CreateDirectoryObjectParameters()
		{
			// Leaves the thumbnail null and both property collections empty.
			this.displayNameProperties = new ReadOnlyCollection<string>(new string[0]);
		}

		public CreateDirectoryObjectParameters(IEnumerable<string> propertiesToFetch,
											   ReadOnlyCollection<string> displayNameProperties,
											   FetchThumbnailPhotoInfo fetchInfo)
		{
			if (propertiesToFetch != null)
			{
				this.propertiesToCopy.UnionWith(propertiesToFetch);
			}

			this.displayNameProperties = displayNameProperties ??
										 new ReadOnlyCollection<string>(new string[0]);
			this.thumbnailPhoto = fetchInfo;
		}

		public CreateDirectoryObjectParameters(CreateDirectoryObjectParameters prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			// Copies the set so later changes to either instance do not reach the other; the
			// display-name collection and thumbnail info are shared by reference.
			this.propertiesToCopy = new HashSet<string>(prototype.PropertiesToCopy, StringComparer.OrdinalIgnoreCase);
			this.displayNameProperties = prototype.DisplayNameProperties;
			this.thumbnailPhoto = prototype.thumbnailPhoto;
		}

		public CreateDirectoryObjectParameters(string[] propertiesToCopy,
											   FetchDirectoryObjectThumbnailMode fetchThumbnailPhotoMode,
											   WebUIConfiguration activeConfiguration)
		{
			if (activeConfiguration == null)
			{
				throw new ArgumentNullException("activeConfiguration");
			}

			// Only the WebUITypeConfiguration subtype carries display-name and image settings; for
			// any other configuration the empty and default values below are used.
			var webUIConfiguration = activeConfiguration as WebUITypeConfiguration;

			if (propertiesToCopy != null)
			{
				this.propertiesToCopy.UnionWith(propertiesToCopy);
			}

			if (webUIConfiguration != null)
			{
				this.displayNameProperties = webUIConfiguration.AdvancedParameters.DisplayNameProperties;
			}
			else
			{
				this.displayNameProperties = new ReadOnlyCollection<string>(new string[0]);
			}

			// With mode None the thumbnail stays null. Otherwise a size of 0 or a null property
			// name falls back to the defaults in FetchThumbnailPhotoInfo; for example, an
			// ImageSize of 0 by 0 in HighQuality mode becomes 64 by 64 on "thumbnailPhoto".
			if (fetchThumbnailPhotoMode != FetchDirectoryObjectThumbnailMode.None)
			{
				if (webUIConfiguration != null)
				{
					var propertyName = webUIConfiguration.BrowsingUserImagesSettings.CustomUserImagePropertyEnabled
										   ? webUIConfiguration.BrowsingUserImagesSettings.CustomUserImageProperty
										   : null;
					this.thumbnailPhoto = new FetchThumbnailPhotoInfo(
						webUIConfiguration.BrowsingUserImagesSettings.ImageSize.Width,
						webUIConfiguration.BrowsingUserImagesSettings.ImageSize.Height,
						propertyName,
						fetchThumbnailPhotoMode);
					return;
				}
				this.thumbnailPhoto = new FetchThumbnailPhotoInfo(fetchThumbnailPhotoMode);
			}
		}


		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(obj, this))
			{
				return true;
			}

			var another = obj as CreateDirectoryObjectParameters;
			if (another == null)
			{
				return false;
			}

			if (!Equals(thumbnailPhoto, another.thumbnailPhoto))
			{
				return false;
			}

			// Counts are compared before the set test, and the set test ignores order and case, so
			// ["cn","sn"] equals ["SN","CN"].
			if (this.displayNameProperties.Count != another.displayNameProperties.Count)
			{
				return false;
			}

			if (this.displayNameProperties.Count > 0)
			{
				var set = new HashSet<string>(this.displayNameProperties, StringComparer.OrdinalIgnoreCase);

				if (!set.SetEquals(another.displayNameProperties))
				{
					return false;
				}
			}

			if (!this.propertiesToCopy.SetEquals(another.propertiesToCopy))
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// ReSharper disable NonReadonlyFieldInGetHashCode
			int hashCode = 0;
			if (thumbnailPhoto != null)
			{
				hashCode = (hashCode*397) ^ thumbnailPhoto.GetHashCode();
			}

			// XOR of per-item hashes does not depend on order, which keeps the hash in step with
			// the order-insensitive set comparison in Equals.
			int setHashCode = 0;
			foreach (var displayItem in displayNameProperties)
			{
				setHashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(displayItem);
			}

			hashCode = (hashCode*397) ^ setHashCode;

			setHashCode = 0;
			foreach (var propToCopy in propertiesToCopy)
			{
				setHashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(propToCopy);
			}
			hashCode = (hashCode * 397) ^ setHashCode;

			return hashCode;
			// ReSharper restore NonReadonlyFieldInGetHashCode
		}

		/// <summary>
		/// Returns the live set, so adding to it changes what Equals, GetHashCode and
		/// BuildAllPropertiesToFetch see.
		/// </summary>
		public HashSet<string> PropertiesToCopy
		{
			get { return this.propertiesToCopy; }
		}

		public FetchThumbnailPhotoInfo ThumbnailPhoto
		{
			get { return thumbnailPhoto; }
		}

		public ReadOnlyCollection<string> DisplayNameProperties
		{
			get { return this.displayNameProperties; }
		}

		public HashSet<string> BuildAllPropertiesToFetch()
		{
			var attributesToFetch = new HashSet<string>(this.PropertiesToCopy, StringComparer.OrdinalIgnoreCase);

			// These status and identity attributes are always requested, whatever the caller asked
			// to copy.
			attributesToFetch.Add("objectClass");
			attributesToFetch.Add("objectGuid");
			attributesToFetch.Add("isDeleted");
			attributesToFetch.Add("userAccountControl");
			attributesToFetch.Add("accountExpires");
			attributesToFetch.Add("msDS-User-Account-Control-Computed");
			attributesToFetch.Add("pwdLastSet");
			attributesToFetch.Add("msDS-UserPasswordExpiryTimeComputed");
			attributesToFetch.Add("groupType");

			attributesToFetch.UnionWith(this.displayNameProperties);

			if (this.thumbnailPhoto != null)
			{
				// PropertyName is never null or empty here, because FetchThumbnailPhotoInfo falls
				// back to its default name.
				attributesToFetch.Add(this.thumbnailPhoto.PropertyName);
			}

			attributesToFetch.Add("msDS-LastKnownRDN");
			attributesToFetch.Add("lastKnownParent");

			return attributesToFetch;
		}
	}
}

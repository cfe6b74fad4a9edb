/*
 * Holds the attribute name and maximum pixel size for fetching a thumbnail photo, filling in
 * defaults of 32 by 32 and "thumbnailPhoto" and doubling the size in high-quality mode.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public sealed class FetchThumbnailPhotoInfo
	{
		public const int DefaultMaxWidth = 32;

		public const int DefaultMaxHeight = 32;

		public const string DefaultPropertyName = "thumbnailPhoto";

		public const int HighQualityMultiplier = 2;

		public FetchThumbnailPhotoInfo(FetchDirectoryObjectThumbnailMode fetchMode)
			: this(DefaultMaxWidth, DefaultMaxHeight, null, fetchMode)
		{
			
		}

		/// <summary>
		/// Initializers run before either constructor body, so these defaults apply whenever a size
		/// argument is 0 or the name is null or empty.
		/// </summary>
		private int maxWidth = DefaultMaxWidth, maxHeight = DefaultMaxHeight;
		private string propertyName = DefaultPropertyName;

		public FetchThumbnailPhotoInfo(int maxWidth, int maxHeight, string propertyName, FetchDirectoryObjectThumbnailMode fetchMode)
		{
			if (maxWidth != 0)
				this.maxWidth = maxWidth;

			if (maxHeight != 0)
				this.maxHeight = maxHeight;

			// Doubling happens after defaults are filled in, so a width of 0 becomes 32 and then
			// 64, and a width of 48 becomes 96.
			if (fetchMode == FetchDirectoryObjectThumbnailMode.HighQuality)
			{
				this.maxWidth *= HighQualityMultiplier;
				this.maxHeight *= HighQualityMultiplier;
			}

			if (!string.IsNullOrEmpty(propertyName))
				this.propertyName = propertyName;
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

			var another = obj as FetchThumbnailPhotoInfo;
			if (another == null)
			{
				return false;
			}

			// The fetch mode is not stored and affects equality only through the doubled sizes;
			// property names compare ignoring case.
			if (this.maxWidth != another.maxWidth)
			{
				return false;
			}

			if (this.maxHeight != another.maxHeight)
			{
				return false;
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(this.propertyName, another.propertyName))
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// ReSharper disable NonReadonlyFieldInGetHashCode
			return (StringComparer.OrdinalIgnoreCase.GetHashCode(this.propertyName) * 397
				   ^ this.maxWidth) * 397 ^ this.maxHeight;
			// ReSharper restore NonReadonlyFieldInGetHashCode
		}

		public string PropertyName
		{
			get { return this.propertyName; }
		}

		public int MaxWidth
		{
			get { return this.maxWidth; }
		}

		public int MaxHeight
		{
			get { return this.maxHeight; }
		}

	}
}

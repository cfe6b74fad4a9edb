/*
 * Width and height pair with member-wise equality, matching equality operators and a hash that
 * combines both dimensions.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public struct ImageSizeDto
	{
		public int Width
		{
			get;
			set;
		}

		public int Height
		{
			get;
			set;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (obj is ImageSizeDto size)
			{
				return Equals(size);
			}

			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// unchecked lets the multiplication wrap on overflow. For Width 2 and Height 3 the
				// hash is 794 ^ 3 = 793.
				return (Width * 397) ^ Height;
			}
		}

		public static bool operator ==(ImageSizeDto left, ImageSizeDto right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ImageSizeDto left, ImageSizeDto right)
		{
			return !left.Equals(right);
		}

		public bool Equals(ImageSizeDto other)
		{
			return Width == other.Width && Height == other.Height;
		}
	}
}

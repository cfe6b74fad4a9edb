/*
 * Home-page item for a directory object. It adds a required icon file name for the object type and
 * includes that name in equality and hashing.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	public class HomePageDirectoryObjectDataItem : HomePageDataItem
	{
		#region Fields

		private string objectTypeIconFileName;
		#endregion

		#region Ctors

		public HomePageDirectoryObjectDataItem(string title, string objectTypeIconFileName)
			: base(title)
		{
			// Both the constructor and the setter reject null or empty, so the icon name is always
			// set.
			ExceptionHelper.ThrowIfNullOrEmpty(objectTypeIconFileName, "objectTypeIconFileName");

			this.objectTypeIconFileName = objectTypeIconFileName;
		}
		#endregion

		#region Public properties

		public string ObjectTypeIconFileName
		{
			get { return objectTypeIconFileName; }
			set
			{
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

				objectTypeIconFileName = value;
			}
		}
		#endregion

		#region Base class overrides

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// The base comparison runs first; the type is confirmed afterwards because the base
			// accepts any HomePageDataItem.
			if (!base.Equals(obj))
			{
				return false;
			}

			HomePageDirectoryObjectDataItem other = obj as HomePageDirectoryObjectDataItem;
			if (other == null)
			{
				return false;
			}

			return Equals(other.objectTypeIconFileName, objectTypeIconFileName);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int parentResult = base.GetHashCode();
				// With a base hash h, the result is h*397 XOR the icon name's hash, wrapping on
				// overflow.
				return (parentResult * 397) ^ (objectTypeIconFileName != null ? objectTypeIconFileName.GetHashCode() : 0);
			}
		}
		#endregion
	}
}

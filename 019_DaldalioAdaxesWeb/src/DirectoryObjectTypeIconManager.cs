using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// Gives the icon file names of an object type, as the "icons" of its objectType element in the
	/// web.ui section name them (a type without its own element takes the unknown type's icons).
	/// A disabled or expired account shows the disabled icon where the type has one.
	/// </summary>
	public sealed class DirectoryObjectTypeIconManager
	{
		private static readonly DirectoryObjectTypeIconManager instance = new DirectoryObjectTypeIconManager();

		private DirectoryObjectTypeIconManager()
		{
		}

		public static DirectoryObjectTypeIconManager Instance
		{
			get { return instance; }
		}

		public string GetSmallIcon(string objectType, bool disabled, bool expired)
		{
			return GetIcon(objectType, disabled || expired ? ObjectTypeIconType.SmallDisabled : ObjectTypeIconType.Small, ObjectTypeIconType.Small);
		}

		public string GetSmallBusyIcon(string objectType)
		{
			return GetIcon(objectType, ObjectTypeIconType.SmallBusy, ObjectTypeIconType.Small);
		}

		public string GetBigIcon(string objectType, bool disabled, bool expired)
		{
			return GetIcon(objectType, disabled || expired ? ObjectTypeIconType.BigDisabled : ObjectTypeIconType.Big, ObjectTypeIconType.Big);
		}

		public string GetCreateIcon(string objectType)
		{
			return GetIcon(objectType, ObjectTypeIconType.Create, ObjectTypeIconType.Small);
		}

		/// <summary>
		/// Returns the icon of the given kind, else the fallback kind's icon (e.g. the plain icon of
		/// a type that has no disabled one), else null.
		/// </summary>
		private static string GetIcon(string objectType, ObjectTypeIconType iconType, ObjectTypeIconType fallbackType)
		{
			DirectoryObjectTypeElement typeElement =
				WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes.GetObjectTypeElement(objectType, true);
			if (typeElement == null)
			{
				return null;
			}

			string icon = typeElement.Icons[iconType];
			if (string.IsNullOrEmpty(icon))
			{
				icon = typeElement.Icons[fallbackType];
			}
			return icon;
		}
	}
}

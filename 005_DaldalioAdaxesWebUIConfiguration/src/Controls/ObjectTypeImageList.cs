using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// The small icons of a web interface configuration's object types, keyed by object type name,
	/// read from the icon files the object type settings name.
	/// </summary>
	internal class ObjectTypeImageList
	{
		private readonly ImageList imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };

		/// <summary>
		/// Loads the icon of each object type of the configuration; a type whose icon is not found has none.
		/// </summary>
		public void Initialize(string configurationType, WebInterfaceObjectTypesSettings objectTypesSettings)
		{
			imageList.Images.Clear();

			ReadFileGlobalResourceRetriever retriever =
				WebInterfaceConfigurationManager.Instance.GetResourceRetreiver(configurationType);
			if (retriever == null || objectTypesSettings == null)
				return;

			foreach (WebInterfaceObjectTypeSettings objectType in objectTypesSettings.Items)
			{
				if (String.IsNullOrEmpty(objectType.Name) || String.IsNullOrEmpty(objectType.Icon)
					|| imageList.Images.ContainsKey(objectType.Name))
					continue;

				System.Drawing.Image image = retriever.GetImage(objectType.Icon);
				if (image != null)
					imageList.Images.Add(objectType.Name, image);
			}
		}

		/// <summary>
		/// Gets a new image list holding the icons.
		/// </summary>
		public ImageList GetImageList()
		{
			var copy = new ImageList { ColorDepth = imageList.ColorDepth, ImageSize = imageList.ImageSize };
			CopyTo(copy);
			return copy;
		}

		/// <summary>
		/// Adds the icons to an image list under their object type names, replacing icons of the same name.
		/// </summary>
		public void CopyTo(ImageList target)
		{
			if (target == null)
				return;

			foreach (string key in imageList.Images.Keys)
			{
				if (target.Images.ContainsKey(key))
					target.Images.RemoveByKey(key);
				target.Images.Add(key, imageList.Images[key]);
			}
		}
	}
}

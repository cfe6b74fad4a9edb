/*
 * Finds and loads icons in an ImageList keyed by object type, optionally joined with a suffix for
 * the waiting, selected and combo variants. A lookup falls back from the suffixed key to the plain
 * type, then to the "unknown" key, and returns -1 when nothing matches or the list is null.
 * AddIcon replaces the image under a key with one read through the resource retriever of a
 * configuration type.
 */
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
	using System;
	using Web.UI.Configuration.Utils;
	using Web.UI.Configuration.Settings;

	internal static class ObjectTypeImageListExtensions
	{
		static readonly StringComparer oic = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Recursion stops after one level: if "unknown" is also missing, the nested call sees
		/// objectType equal to "unknown" and returns -1.
		/// </summary>
		internal static int IndexOf(this ImageList imageList, string objectType)
		{
			if (imageList == null)
				return -1;

			if (!imageList.Images.ContainsKey(objectType))
			{
				if (oic.Equals("unknown", objectType))
					return -1;

				return IndexOf(imageList, "unknown");
			}

			return imageList.Images.IndexOfKey(objectType);
		}

		/// <summary>
		/// Example: "user" with " wait" looks up "user wait", then "user", then "unknown".
		/// </summary>
		internal static int IndexOf(this ImageList imageList, string objectType, string suffix)
		{
			if (imageList == null)
				return -1;

			string key = GetKey(objectType, suffix);
			if (!imageList.Images.ContainsKey(key))
				return IndexOf(imageList, objectType);

			return imageList.Images.IndexOfKey(key);
		}

		private static string GetKey(string objectType, string suffix)
		{
			return objectType + suffix;
		}

		internal static readonly string waitSuffix = " wait";
		internal static int IndexOfWaiting(this ImageList imageList, string objectType)
		{
			return imageList.IndexOf(objectType, waitSuffix);
		}

		internal static readonly string selectedSuffix = " selected";
		internal static int IndexOfSelected(this ImageList imageList, string objectType)
		{
			return imageList.IndexOf(objectType, selectedSuffix);
		}

		internal static readonly string comboSuffix = " combo";
		internal static int IndexOfCombo(this ImageList imageList, string objectType)
		{
			return imageList.IndexOf(objectType, comboSuffix);
		}

		/// <summary>
		/// Returns without change when the file name is empty or no retriever exists. If the new
		/// image comes back null, an image previously stored under the key has already been removed
		/// and disposed.
		/// </summary>
		internal static void AddIcon(this ImageList imageList, string configurationType, string objectType, string suffix, string imageFileName)
		{
			if (String.IsNullOrEmpty(imageFileName))
				return;

			ReadFileGlobalResourceRetriever rr = WebInterfaceConfigurationManager.Instance.GetResourceRetreiver(configurationType);
			if (rr == null)
				return;

			string key = GetKey(objectType, suffix);
			if (imageList.Images.ContainsKey(key))
			{
				System.Drawing.Image image = imageList.Images[key];
				if (image != null)
				{
					// The old image is removed before it is disposed so the list never holds a
					// disposed image, and its key is free for the Add below.
					imageList.Images.RemoveByKey(key);
					image.Dispose();
				}
			}

			System.Drawing.Image defaultImage = rr.GetImage(imageFileName);
			if (defaultImage == null)
				return;

			imageList.Images.Add(key, defaultImage);
		}
	}
}

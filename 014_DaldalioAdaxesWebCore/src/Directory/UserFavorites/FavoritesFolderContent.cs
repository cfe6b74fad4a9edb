/*
 * Pairs the subfolder names and directory objects of one favorites folder. Both arrays are stored
 * by reference without a null check, and the properties hand back the same arrays, so changes to
 * their elements show through.
 */
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.UserFavorites
{
	public class FavoritesFolderContent
	{
		private readonly string[] folderNames;
		private readonly DirectoryObjectDto[] directoryObjects;

		public FavoritesFolderContent(
			string[] folderNames,
			DirectoryObjectDto[] directoryObjects)
		{
			this.folderNames = folderNames;
			this.directoryObjects = directoryObjects;
		}

		public string[] FolderNames
		{
			get { return folderNames; }
		}

		public DirectoryObjectDto[] DirectoryObjects
		{
			get { return directoryObjects; }
		}
	}
}

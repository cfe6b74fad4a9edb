/*
 * Keeps its own copy of a container path, given as a list of strings, and exposes it only as a
 * read-only view.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	public class FavoriteContainerExtraInfo
	{
		private List<string> folderPath;


		public FavoriteContainerExtraInfo(IList<string> containerPath)
		{
			// Copying keeps later changes to the caller's list from affecting this instance.
			folderPath = new List<string>(containerPath);
		}


		public IList<string> ContainerPath
		{
			get
			{
				return folderPath.AsReadOnly();
			}
		}
	}
}

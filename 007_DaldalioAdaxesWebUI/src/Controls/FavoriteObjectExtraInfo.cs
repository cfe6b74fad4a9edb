/*
 * Wraps one DirectoryObjectInfo, passed at construction, behind a get-only property; a null
 * argument is stored unchanged.
 */
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	public class FavoriteObjectExtraInfo
	{
		private DirectoryObjectInfo objectInfo;


		public FavoriteObjectExtraInfo(DirectoryObjectInfo objectInfo)
		{
			this.objectInfo = objectInfo;
		}


		public DirectoryObjectInfo ObjectInfo
		{
			get
			{
				return objectInfo;
			}
		}
	}
}

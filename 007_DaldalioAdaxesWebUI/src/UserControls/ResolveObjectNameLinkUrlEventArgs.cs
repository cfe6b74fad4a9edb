/*
 * Carries a required directory object to handlers, which may set LinkUrl for that object's name
 * link; a null object throws ArgumentNullException.
 */
using System;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	public class ResolveObjectNameLinkUrlEventArgs : EventArgs
	{
		private DirectoryObjectInfo objectInfo;
		private string linkUrl;

		public ResolveObjectNameLinkUrlEventArgs(DirectoryObjectInfo objectInfo)
		{
			if (objectInfo == null)
			{
				throw new ArgumentNullException("objectInfo");
			}

			this.objectInfo = objectInfo;
		}

		public DirectoryObjectInfo ObjectInfo
		{
			get { return objectInfo; }
		}

		public string LinkUrl
		{
			get { return linkUrl; }
			set { linkUrl = value; }
		}
	}
}

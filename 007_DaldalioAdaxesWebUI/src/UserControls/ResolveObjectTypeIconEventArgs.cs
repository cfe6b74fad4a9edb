/*
 * Carries a required directory object to handlers, which may fill in Icon and AlternateText for
 * its type icon; a null object throws ArgumentNullException. Both values stay null until a handler
 * sets them.
 */
using System;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	public class ResolveObjectTypeIconEventArgs : EventArgs
	{
		private DirectoryObjectInfo objectInfo;
		private string icon;
		private string alternateText;

		public ResolveObjectTypeIconEventArgs(DirectoryObjectInfo objectInfo)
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

		public string Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		public string AlternateText
		{
			get { return alternateText; }
			set { alternateText = value; }
		}
	}
}

/*
 * Directory object that also carries raw thumbnail photo bytes, which start null and are assigned
 * after construction through the settable property.
 */
using System;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryPerson : DirectoryObject
	{
		private byte[] thumbnailPhoto;

		public DirectoryPerson(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode, string displayName)
			: base(guid, dn, objectType, objectTypeCode, displayName)
		{
		}

		public byte[] ThumbnailPhoto
		{
			get { return this.thumbnailPhoto; }
			set { this.thumbnailPhoto = value; }
		}
	}
}

/*
 * Byte helpers: resize to a width and height, build blob previews either from raw bytes with an
 * object key and property name or from a blob DTO with a provider ID, and hash bytes to an int.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public interface IBinaryUtils
	{
		byte[] Resize(byte[] source, int width, int height);
		BinaryBlobPreviewDto CreateBlobPreview(byte[] value, DirectoryObjectKey key, string propertyName);
		BinaryBlobPreviewDto CreateBlobPreview(BinaryBlobDto value, BinaryDataProviderId dataProviderId);
		int CalculateValueHash(byte[] value);
	}
}

using System;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Dto
{
	/// <summary>
	/// An uploaded file's id and its expiry time.
	/// </summary>
	public class UploadedFileDto
	{
		public string Id { get; set; }
		
		/// <summary>Gets or sets the date and time of the upload file expiration.</summary>
		/// <remarks>The UTC format of the date and time.</remarks>
		public DateTime ExpiresAt { get; set; }
	}
}

namespace Daldalio.Adaxes.Web.App.Directory
{
	using System.ComponentModel.DataAnnotations;

	/// <summary>
	/// Represents extended data structure that references a binary blob and contains additional properties.
	/// </summary>
	public class BinaryBlobRefDto
	{
		/// <summary>
		/// Gets or sets the identifier of a service blob container (e.g. temporary binary storage) that keeps
		/// blob’s data.
		/// </summary>
		[Required]
		public string BlobId { get; set; }
	}
}

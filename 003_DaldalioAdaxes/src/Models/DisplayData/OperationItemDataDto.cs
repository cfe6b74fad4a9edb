using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.DisplayData
{
	/// <summary>
	/// The property modification behind one item of an operation's display data: the property,
	/// its new values and, for a flag of an integer property, the mask of the bits it covers.
	/// </summary>
	public class OperationItemDataDto
	{
		public string Property { get; set; }

		public DirectoryValueDto[] Value { get; set; }

		/// <summary>
		/// Set only when the modification changes some bits of an integer property.
		/// </summary>
		public int? Mask { get; set; }
	}
}

namespace Daldalio.Adaxes.Models.DisplayData
{
	/// <summary>
	/// Directory objects an operation relates to, of one kind.
	/// </summary>
	public class RelatedObjectDto
	{
		public DirectoryObjectKey[] ObjectIds { get; set; }

		public RelatedObjectType Type { get; set; }

		public string DisplayName { get; set; }
	}
}

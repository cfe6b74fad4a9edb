namespace Daldalio.Adaxes.Models.DisplayData
{
	/// <summary>
	/// One item of an operation's display data, given as XML.
	/// </summary>
	public class OperationItemDto
	{
		public string Xml { get; set; }

		/// <summary>
		/// The property modification the item shows; null where none is added.
		/// </summary>
		public OperationItemDataDto Data { get; set; }
	}
}

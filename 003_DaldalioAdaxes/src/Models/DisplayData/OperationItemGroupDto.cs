namespace Daldalio.Adaxes.Models.DisplayData
{
	/// <summary>
	/// A titled group of detail items of an operation's display data.
	/// </summary>
	public class OperationItemGroupDto
	{
		public string Title { get; set; }

		public OperationItemDto[] Items { get; set; }
	}
}

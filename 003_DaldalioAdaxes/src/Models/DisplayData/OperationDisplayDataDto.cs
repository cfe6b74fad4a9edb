namespace Daldalio.Adaxes.Models.DisplayData
{
	/// <summary>
	/// How an operation is shown: its primary item, the groups of detail items and the objects it
	/// relates to.
	/// </summary>
	public class OperationDisplayDataDto
	{
		public OperationItemDto PrimaryItem { get; set; }

		public OperationItemGroupDto[] DetailItems { get; set; }

		public RelatedObjectDto[] RelatedObjects { get; set; }
	}
}

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Exports one of the user's own lists.
	/// </summary>
	public class ExportDataMyListDto : ExportDataDto
	{
		public MyListType ListType { get; set; }
	}
}

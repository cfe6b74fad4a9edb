/*
 * Data types a list view column can have; Unknown is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
	public enum ListViewColumnType
	{
		Unknown,
		Int32,
		Int64,
		DateTime,
		Timestamp,
		Boolean,
		String,
		Url,
		Sid,
		Binary,
		DirectoryObject,
		Guid,
	}
}

/*
 * Kinds of item filter, from ObjectType (0) to ForbiddenIds (5).
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public enum ListViewItemFilterType
	{
		ObjectType,
		Users,
		Groups,
		Computers,
		Path,
		ForbiddenIds
	}
}

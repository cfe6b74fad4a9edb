/*
 * Search modes with fixed numeric values: Simple 0, Quick 1, Alphabetical 2.
 */
namespace Daldalio.Adaxes.Web.UI.Search.UserControls
{
	public enum SearchType
	{
		Simple=0,
		Quick=1,
		Alphabetical=2
	}
}

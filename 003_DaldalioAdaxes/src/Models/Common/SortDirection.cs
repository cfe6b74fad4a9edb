/*
 * Sort order choice with default numbering: Asc is 0, Desc is 1.
 */
namespace Daldalio.Adaxes.Models.Common
{
	public enum SortDirection
	{
		Asc,
		Desc
	}
}

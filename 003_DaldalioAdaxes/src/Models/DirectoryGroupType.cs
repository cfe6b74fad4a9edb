/*
 * Group type: Distribution is 0 and Security is 1.
 */
namespace Daldalio.Adaxes.Models
{
	public enum DirectoryGroupType // ADM_GROUPTYPE_ENUM
	{
		Distribution = 0,
		Security,
	}
}

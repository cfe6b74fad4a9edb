/*
 * Group kinds; Distribution is the default value 0 and Security is 1.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
	public enum DirectoryGroupType
	{
		Distribution,
		Security
	}
}

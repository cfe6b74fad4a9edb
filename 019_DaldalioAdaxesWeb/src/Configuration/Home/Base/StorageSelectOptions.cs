/*
 * Storage is either chosen automatically (0) or taken from an explicitly specified store (1).
 */
namespace Daldalio.Adaxes.Web.Configuration.Home.Base
{
	public enum StorageSelectOptions : int
	{
		Auto = 0,
		Specified = 1
	}
}

/*
 * Storage selection choice: Auto, which is 0 and the default, or Specified.
 */
namespace Daldalio.Adaxes.Web.Configuration.Home.Base
{
	#region StorageSelectOption

	public enum StorageSelectOption
	{
		Auto,
		Specified
	}

	#endregion
}

/*
 * Group scopes Local, Global and Universal, with implicit values 0 to 2.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
	public enum DirectoryGroupScope
	{
		Local,
		Global,
		Universal
	}
}

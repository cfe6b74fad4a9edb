/*
 * Base for search filters, each naming its kind through Type.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
	public abstract class DirectorySearchFilter
	{
		public abstract string Type { get; }
	}
}

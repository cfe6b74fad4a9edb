/*
 * How containers are placed in results, with explicit values so the numbers stay fixed.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public enum IncludeContainersMode
	{
		Default = 0,
		Exclude = 1,
		IncludeAtEnd = 2,
	}
}

using Microsoft.AspNetCore.Routing;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Builds links to named routes relative to the application's base address, so they stay
	/// valid when the application is hosted under a virtual path.
	/// </summary>
	public static class LinkGeneratorExtensions
	{
		/// <summary>
		/// Gets the path of the route named <paramref name="routeName"/> for the given route values,
		/// without the leading slash; null when no route of that name matches the values.
		/// </summary>
		public static string GetRelativePathByName(this LinkGenerator linkGenerator, string routeName, object values)
		{
			ArgumentNullException.ThrowIfNull(linkGenerator);

			return linkGenerator.GetPathByName(routeName, values)?.TrimStart('/');
		}
	}
}

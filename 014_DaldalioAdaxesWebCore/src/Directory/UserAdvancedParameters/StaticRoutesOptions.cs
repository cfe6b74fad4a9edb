/*
 * Immutable pair of a flag for applying static routes and the route list; the list contents can
 * still change through IList.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class StaticRoutesOptions(bool applyStaticRoutes, IList<StaticRouteInfo> routes)
{
    public bool ApplyStaticRoutes { get; } = applyStaticRoutes;

    public IList<StaticRouteInfo> Routes { get; } = routes;
}

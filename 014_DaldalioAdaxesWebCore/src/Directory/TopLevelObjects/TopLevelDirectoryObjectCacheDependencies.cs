/*
 * Flags naming what a cache entry depends on; setting both gives value 3.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects
{
    [Flags]
    public enum TopLevelDirectoryObjectCacheDependencies
    {
        None = 0,
        SecurityRoles = 1 << 0,
        AuthUserProperties = 1 << 1,
    }
}

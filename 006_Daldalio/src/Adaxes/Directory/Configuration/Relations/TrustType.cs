/*
 * Trust kinds numbered from 1, so the default value 0 matches no named member.
 */
namespace Daldalio.Adaxes.Directory.Configuration.Relations;

internal enum TrustType
{
    Downlevel = 1,
    Uplevel = 2,
    Mit = 3,
    Dce = 4
}

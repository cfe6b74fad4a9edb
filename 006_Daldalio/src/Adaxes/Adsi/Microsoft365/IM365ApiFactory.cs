/*
 * Builds an IM365Api from one parameter object; the result is IDisposable, so whoever takes it
 * must dispose it.
 */
#nullable enable
namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IM365ApiFactory
{
    IM365Api CreateApi(M365ApiParameters createParams);
}

/*
 * Creates an external database provider for a database type and credential.
 */
using System.Net;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

internal interface IExternalDBProviderFactory
{
	IExternalDBProvider CreateProvider(ADM_LOGDATABASETYPE_ENUM dbType, NetworkCredential credential);
}

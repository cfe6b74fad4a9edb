/*
 * Search source that uses DirectoryServerSourceBase unchanged, passing only the client context and
 * error handler to it.
 */
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Adsi.Search
{
	internal class LegacyDirectoryServerSource : DirectoryServerSourceBase
	{
		public LegacyDirectoryServerSource(ClientContext clientContext, IDirectoryRequestErrorHandler errorHandler)
			: base(clientContext, errorHandler)
		{
		}
	}
}

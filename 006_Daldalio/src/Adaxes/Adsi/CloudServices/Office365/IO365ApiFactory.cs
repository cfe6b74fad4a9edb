/*
 * Creates IO365Api instances bound to a network credential, optionally with CreateO365ApiOptions
 * flags.
 */
using System.Net;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal interface IO365ApiFactory
	{
		IO365Api CreateApi(NetworkCredential credential);

		IO365Api CreateApi(NetworkCredential credential, CreateO365ApiOptions options);
	}
}

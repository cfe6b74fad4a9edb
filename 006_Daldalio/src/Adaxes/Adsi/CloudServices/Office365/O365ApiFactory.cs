/*
 * Creates Graph-based IO365Api clients for a credential; the one-argument overload passes
 * CreateO365ApiOptions.None, and a single shared factory is exposed through Instance.
 */
using System.Net;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class O365ApiFactory : IO365ApiFactory
	{
		public IO365Api CreateApi(NetworkCredential credential)
		{
		    return this.CreateApi(credential, CreateO365ApiOptions.None);
		}

	    public IO365Api CreateApi(NetworkCredential credential, CreateO365ApiOptions options)
	    {
	        return new GraphO365Api(credential, options);
	    }

	    public static O365ApiFactory Instance { get { return instance; } }
        
        private static readonly O365ApiFactory instance = new O365ApiFactory();
    }
}

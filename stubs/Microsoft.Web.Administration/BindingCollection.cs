// A stand-in for Microsoft.Web.Administration (IIS's managed configuration client; no registry serves it),
// written for this project with only the members that 005 calls. IIS is a host these machines lack and is
// not rebuilt: the server's configuration cannot be read here, so ServerManager fails as the real client
// fails where IIS's applicationHost.config is absent.

using System.Collections.ObjectModel;

namespace Microsoft.Web.Administration
{
    public class BindingCollection : Collection<Binding>
    {
    }
}

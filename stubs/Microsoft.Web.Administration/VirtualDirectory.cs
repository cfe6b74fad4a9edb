// A stand-in for Microsoft.Web.Administration (IIS's managed configuration client; no registry serves it),
// written for this project with only the members that 005 calls. IIS is a host these machines lack and is
// not rebuilt: the server's configuration cannot be read here, so ServerManager fails as the real client
// fails where IIS's applicationHost.config is absent.

namespace Microsoft.Web.Administration
{
    public class VirtualDirectory
    {
        public string Path { get; set; }

        public string PhysicalPath { get; set; }
    }
}

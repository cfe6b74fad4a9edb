namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// The parts of an IIS binding information string ("address:port:host header") that
    /// <see cref="BindingUtility"/> returns.
    /// </summary>
    internal enum BindingContents
    {
        IPAddress,
        Port,
        HostHeader
    }
}

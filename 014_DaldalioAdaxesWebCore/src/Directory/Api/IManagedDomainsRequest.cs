namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    /// <summary>
    /// A request limited to the named managed domains; none named means all of them.
    /// </summary>
    public interface IManagedDomainsRequest
    {
        string[] Domains { get; set; }
    }
}

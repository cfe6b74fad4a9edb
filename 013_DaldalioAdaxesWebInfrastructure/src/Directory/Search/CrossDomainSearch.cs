namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search;

[ServiceRegistration(typeof(ICrossDomainSearch))]
public class CrossDomainSearch : BaseAdmTopAdapter<IAdmDirectorySearcher>, ICrossDomainSearch
{
	public CrossDomainSearch(
		IAdmTop adaptee,
		AdmTopAdapterContext context
	) : base(adaptee, context) { }

	/// <summary>
	/// Setting the virtual root with subtree scope searches every managed domain instead of one
	/// container.
	/// </summary>
	public IDirectorySearcher FindInAllDomains()
	{
		var searcher = Adaptee;
		searcher.VirtualRoot = true;
		searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
		return Context.SearcherCreator(searcher);
	}
}

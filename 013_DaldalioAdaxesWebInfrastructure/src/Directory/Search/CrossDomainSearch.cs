/*
 * Prepares a searcher that spans all domains. It sets the adaptee searcher to a virtual-root
 * subtree search and wraps it with the context's searcher creator.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search;

[ServiceRegistration(typeof(ICrossDomainSearch))]
public class CrossDomainSearch : BaseAdmTopAdapter<IAdmDirectorySearcher>, ICrossDomainSearch
{
	public CrossDomainSearch(
		IAdmTop adaptee,
		AdmTopAdapterContext context
	) : base(adaptee, context) { }

	public IDirectorySearcher FindInAllDomains()
	{
		var searcher = Adaptee;
		// These settings are written onto the adaptee itself, so they remain on it after the call
		// returns.
		searcher.VirtualRoot = true;
		searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
		return Context.SearcherCreator(searcher);
	}
}

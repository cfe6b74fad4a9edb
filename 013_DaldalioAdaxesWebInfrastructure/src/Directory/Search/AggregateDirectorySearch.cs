/*
 * Creates directory search aggregators by asking the adaptee for a raw aggregator and wrapping it
 * with the injected creator delegate. The constructor rejects a null creator, so CreateAggregator
 * can call it without a check.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search;

[ServiceRegistration(typeof(IAggregateDirectorySearch))]
public class AggregateDirectorySearch : BaseAdmTopAdapter<IAdmAggregateDirectorySearch>, IAggregateDirectorySearch
{
	private readonly DirectorySearcherAggregatorCreator aggregatorCreator;

	public AggregateDirectorySearch(
		IAdmTop adaptee,
		AdmTopAdapterContext context,
		DirectorySearcherAggregatorCreator aggregatorCreator
	) : base(adaptee, context)
	{
		this.aggregatorCreator = aggregatorCreator ?? throw new ArgumentNullException(nameof(aggregatorCreator));
	}

	public IDirectorySearcherAggregator CreateAggregator(bool trackDuplicates)
	{
		// trackDuplicates is passed through unchanged; the wrapper adds no filtering of its own.
		var source = Adaptee.CreateAggregator(trackDuplicates);
		return this.aggregatorCreator(source);
	}
}

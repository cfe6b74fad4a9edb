/*
 * Wraps an interop search aggregator that DirectorySearcher.AddToAggregator fills with configured
 * raw searchers. GetResultSearcher takes the aggregator's combined result and wraps it as a new
 * IDirectorySearcher through the injected creator delegate.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search
{
    [ServiceRegistration(typeof(IDirectorySearcherAggregator))]
    public class DirectorySearcherAggregator :
        BaseAdsiAdapter<IAdmDirectorySearchAggregator>,
        IDirectorySearcherAggregator
    {
        private readonly DirectorySearcherCreator searcherCreator;

        public DirectorySearcherAggregator(
            IAdmDirectorySearchAggregator adaptee,
            AdsiAdapterContext context,
            DirectorySearcherCreator searcherCreator)
            : base(adaptee, context)
        {
            this.searcherCreator = searcherCreator ?? throw new ArgumentNullException(nameof(searcherCreator));
        }

        public IDirectorySearcher GetResultSearcher()
        {
            // The cast throws InvalidCastException if GetResult returns an object that is not an
            // IAdmDirectorySearcher.
            IAdmDirectorySearcher resultSearcher = (IAdmDirectorySearcher)Adaptee.GetResult();
            return this.searcherCreator(resultSearcher);
        }
    }
}

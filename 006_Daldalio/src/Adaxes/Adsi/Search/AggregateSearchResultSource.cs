using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Search result source which provides search results from a set of inner sources.
    /// </summary>
    internal class AggregateSearchResultSource : AggregateSearchResultSourceBase
    {
        private readonly ICollection<ISearchResultSource> innerSources;
        private readonly bool simultaneousSearchesAllowed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateSearchResultSource"/> class.
        /// </summary>
        /// <param name="innerSources">The sources to aggregate results from.</param>
        /// <param name="simultaneousSearchesAllowed">Whether simultaneous execution of inner search sources is allowed. If not the sources are searched one by one.</param>
        /// <param name="trackDuplicates">Whether duplicates search results should be discarded.</param>
        /// <param name="clientContext">The client context to authorize search under, null for the currently logged in client.</param>
        public AggregateSearchResultSource(ICollection<ISearchResultSource> innerSources, bool simultaneousSearchesAllowed, bool trackDuplicates, ClientContext clientContext) : base (trackDuplicates, clientContext)
        {
            this.innerSources = innerSources;
            this.simultaneousSearchesAllowed = simultaneousSearchesAllowed;
        }

        protected override IEnumerable<ISearchResultSource> InnerSources
        {
            get { return this.innerSources; }
        }

        protected override bool SimultaneousSearchesAllowed
        {
            get { return this.simultaneousSearchesAllowed; }
        }

        /// <summary>
        /// Shared data is passed on to every inner source so each one works with the same value.
        /// </summary>
        public override void SetSharedData(SearchResultSourceSharedData value)
        {
            base.SetSharedData(value);

            foreach(ISearchResultSource source in innerSources)
            {
                source.SetSharedData(value);
            }
        }
    }
}

/*
 * Searches for objects by their objectGuid values in batches. The GUID list is cut into chunks of
 * at most 250 values; each chunk becomes an OR of equality tests on objectGuid, combined by AND
 * with the source's inherited Criteria. Each combined criteria then becomes one subtree search
 * item, either under a fixed base path or under every base object that is passed in. The
 * concurrency limit is set to 5.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class ObjectGuidSearchResultSource : VirtualRootSearchResultSource
    {
        private const int maxStepSize = 250;
        private readonly IList<object> objectGuids;
        private readonly AdsPath baseObjectPath;

        public ObjectGuidSearchResultSource(IList<object> objectGuids, bool searchInBackend, AdsPath baseObjectPath = null, ClientContext clientContext = null)
            : base(searchInBackend, clientContext)
        {
            this.objectGuids = objectGuids;
            this.baseObjectPath = baseObjectPath;
        }

        protected override int ConcurrencyLimit
        {
            get { return 5; }
        }

        protected override List<SearchInfoItem> CreateSearchInfoItems(IList<AdsPath> baseObjects)
        {
            // split objGUID list into parts
            int count = objectGuids.Count / maxStepSize;
            if ((objectGuids.Count % maxStepSize) != 0)
            {
                count++;
            }

            // create the filters
            Directory.Criteria.Criteria[] criteria = new Directory.Criteria.Criteria[count];
            for (int i = 0; i < count; i++)
            {
                int low = maxStepSize * i;
                int upp = Math.Min(low + maxStepSize, objectGuids.Count);

                Directory.Criteria.Criteria partCriteria = new Directory.Criteria.Criteria();
                SimpleCriteriaItem guids = new SimpleCriteriaItem();

                // Within one chunk the values are joined with OR, so an object matches if its GUID
                // equals any of them.
                guids.SetProperty("objectGuid").SetComparisonOperator("eq").SetValueLogicalOperator(LogicalOperator.Or);

                for (int j = low; j < upp; j++)
                {
                    guids.AddValue(objectGuids[j]);
                }

                partCriteria.AddType("*", guids);

                criteria[i] = MergeCriteriaExtensions.And(Criteria, partCriteria, forceCloneIfNotMerged: true);
            }

            List<SearchInfoItem> items;
            // With no fixed path, every base object is searched with every chunk. For example, 2
            // base objects and 3 chunks give 6 items.
            if (baseObjectPath == null)
            {
                items = new List<SearchInfoItem>(baseObjects.Count * count);
                foreach (var baseObject in baseObjects)
                {
                    foreach (var criterion in criteria)
                    {
                        var item = new SearchInfoItem(baseObject, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE, criterion);
                        items.Add(item);
                    }
                }
            }
            else
            {
                // With a fixed path, the baseObjects argument is ignored and each chunk gives
                // exactly one item.
                items = new List<SearchInfoItem>(count);
                foreach (var criterion in criteria)
                {
                    var item = new SearchInfoItem(baseObjectPath, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE, criterion);
                    items.Add(item);
                }
            }

            return items;
        }
    }
}

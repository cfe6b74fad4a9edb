/*
 * Emulates an attribute-scope search without a server-side control. It reads the DN values of the
 * attribute named by AttributeScopeQuery from the base object and groups them by the replica
 * server holding each object. It then runs one subtree search per server that combines the
 * original filter with those DNs. EnsureAttributeValuesFetched builds the groups once, and
 * CreateIterator opens the search for the next group. The iterator and the group enumerator
 * persist between Fetch calls, so a later page resumes where the last one stopped.
 * AttributeScopeQuery must be set before the first Fetch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
	internal class AttributeScopeQueryImitator : SearchResultSource, IAttributeScopeSearchCapability
	{
		private string attributeScopeQuery;
		private IEnumerator<KeyValuePair<string, List<string>>> attributeValuesEnumerator;
		private ISearchResultIterator iterator;

		public AttributeScopeQueryImitator(Daldalio.Adaxes.ClientContext clientContext)
			: base(clientContext)
		{
		}

		public string AttributeScopeQuery
		{
			get { return this.attributeScopeQuery; }
			set { this.attributeScopeQuery = value; }
		}

		protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
		{
			// Without an attribute name there is nothing to expand, so fetching fails with
			// InvalidOperationException.
			if(String.IsNullOrEmpty(attributeScopeQuery))
			{
				throw new InvalidOperationException(
					Utils.ExceptionHelper.FormatMessage(Adaxes.Resources.AdsiStrings.ErrorClassUseAttributeScopeSearchTemplate, typeof(AttributeScopeQueryImitator).FullName));
			}

			EnsureAttributeValuesFetched();

			while(!resultBuilder.IsPageFull && !resultBuilder.IsSearchCompleted)
			{
				// create exact searcher for each unique set of attributes
				// that have the same DC attribute
				if(iterator == null)
				{
					// Null means every server group has been searched, which completes the search.
					iterator = CreateIterator();
					if(iterator == null)
					{
						resultBuilder.SetSearchIsCompleted();
						return;
					}
				}

				if(((IAdmSearchResultIterator)iterator).MoveNext())
				{
					resultBuilder.AddSearchResult(((IAdmSearchResultIterator)iterator).Current);
				}
				else if(((IAdmSearchResultIterator)iterator).IsSearchCompleted)
				{
					resultBuilder.AddSearchReferences(((IAdmSearchResultIterator)iterator).SearchReferences);
					// A size limit hit in any group ends the whole search, while a time limit is
					// only recorded. In both cases the iterator is then released so the next pass
					// opens the next group.
					if(((IAdmSearchResultIterator)iterator).IsSizeLimitExceeded)
						resultBuilder.SetSearchIsCompleted();
					if(((IAdmSearchResultIterator)iterator).IsTimeLimitExceeded)
						resultBuilder.SetTimeLimitIsExceeded();
					iterator.Dispose();
					iterator = null;
				}
				else
				{
					// The iterator has no result yet but is not finished, so the loop yields
					// briefly and polls again.
					System.Threading.Thread.Sleep(1);
				}
			}
		}

		private void EnsureAttributeValuesFetched()
		{
			// Groups are built only once. After that the enumerator is non-null even if no value
			// was grouped, and CreateIterator then returns null at once.
			if(attributeValuesEnumerator != null)
			{
				return;
			}

			// Read user filter from the attribute scope source object;
			// DC1 => attr_values_owned_by_DC1, DC2 => attr_values_owned_by_DC2, ...
			object baseObject = AdmObjectBinder.BindToObject(BaseObjectPath, null, false, null);
			string[] attributeValues = AdsiHelper.GetRangeValue<string>(baseObject, attributeScopeQuery);

			// Create DC -> attr_values_from_DC map
			Dictionary<string, List<string>> attrValuesByDc = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			for(int i = 0; i < attributeValues.Length; i++)
			{
				Ldap.DN dn;
				try
				{
					dn = new Ldap.DN(attributeValues[i]);
				}
				catch(InvalidDNException)
				{
					// Values that do not parse as DNs are skipped.
					continue;
				}

				// in case of different names, primary name will be returned
				string objectReplicaServerName = Adsi.DirectoryObjectInfo.GetObjectReplicaServerName(dn);

				// Add to dictionary
				if(objectReplicaServerName != null)
				{
					List<string> sasQueryList;
					if(!attrValuesByDc.TryGetValue(objectReplicaServerName, out sasQueryList))
					{
						sasQueryList = new List<string>();
						attrValuesByDc.Add(objectReplicaServerName, sasQueryList);
					}
					// Values with no replica server name are dropped. For example, two DNs held on
					// the same server S both land in S's list and share one search.
					sasQueryList.Add(attributeValues[i]);
				}
			}

			this.attributeValuesEnumerator = attrValuesByDc.GetEnumerator();
		}

		private ISearchResultIterator CreateIterator()
		{
			if(!attributeValuesEnumerator.MoveNext())
			{
				return null;
			}

			KeyValuePair<string, List<string>> currentValues = attributeValuesEnumerator.Current;

			SearchParameters origParams = ToSearchParameters();
			DirectorySearcher searcher = new DirectorySearcher(origParams, null, false);
			// Cleared so the per-server search runs as a plain search rather than as another
			// attribute-scope search.
			searcher.SearchParameters.AttributeScopeQuery = null;
			// The group key, a server name, becomes the search base.
			searcher.SearchParameters.BaseObjectPath = new AdsPath(currentValues.Key);
			searcher.SearchParameters.CacheResults = false;

			// create query (&origQueryFilter (|(distinguishedName=value1)(distinguishedName=value2)(distinguishedName=valueN)))
			// each DC return a different bunch of attributes, save all returned attribute values into one list
			StringBuilder queryBuilder = new StringBuilder();
			queryBuilder.Append("(&");
			queryBuilder.Append(origParams.Filter);
			queryBuilder.Append(FilterBuilder.CreateOrred("distinguishedName", currentValues.Value));
			queryBuilder.Append(")");
			searcher.SearchParameters.Filter = queryBuilder.ToString();

			searcher.SearchParameters.ReferralChasing = 0;
			searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			return searcher.ExecuteSearch();
		}
	}
}

/*
 * Finds the business rules that apply to a given directory object. A criteria query selects
 * enabled rules whose primary or additional object type equals the object's class. It searches the
 * BusinessRules container, sorted by ascending adm-Priority. Each result's adm-ActivityScopeItems
 * strings are then built into an ActivityScope, and only rules whose scope contains the object are
 * returned. The returned list keeps the search order, so rules come back in ascending priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.BusinessRules
{
	internal static class BusinessRuleQueries
	{
		public static ICollection<AdmSearchResult> GetEffectiveRules(IAdmObject obj, string[] propertiesToFetch)
		{
			Criteria criteriaRetrieveBRs = new Criteria(
				new Dictionary<string, CompoundCriteriaItem>
				{
					// Search for Business rules with condition of relationship
					{ "adm-BusinessRule", new CompoundCriteriaItem
						{
							LogicalOperator = LogicalOperator.And,
							Items =
							{
								new CompoundCriteriaItem
									{
										// The Or group lets a rule match through either its main
										// object type or an additional one.
										LogicalOperator = LogicalOperator.Or,
										Items =
										{
											// objects of the searched type: 
											new SimpleCriteriaItem()
												{
													Property = "adm-ObjectType",
													Operator = "eq",
													Values = {((IADs)obj).Class}
												},
											// or any object that extends the searched type:
											new SimpleCriteriaItem()
												{
													Property = "adm-AdditionalObjectType",
													Operator = "eq",
													Values = {((IADs)obj).Class}
												}
										}
									}, 
								// Business rules should be enabled
								new SimpleCriteriaItem
								{
									Property = "adm-Enabled",
									Operator = "ne",
									Values = {false}
								}
							}
						}
					}
				}
			);

			// adm-ActivityScopeItems is merged into the loaded attributes because the scope filter
			// below needs it, even when the caller did not ask for it.
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(
					BackendInfo.GetContainerPath("BusinessRules")
				)
				.Sort(new AdmSortOption("adm-Priority", AdmSortDirection.Ascending))
				.AddPropertiesToLoad(AdsiHelper.MergeAttributeNames(
					propertiesToFetch,
					new string[] { "adm-ActivityScopeItems" })
				)
				.Criteria(criteriaRetrieveBRs)
				.Build();

			// determine if the object is in the scope
			// and add pertinent BRs to the list of search results
			List<AdmSearchResult> rules = new List<AdmSearchResult>();
			foreach (AdmSearchResult result in searcher)
			{
				// A rule with no activity scope items is skipped, so it is never returned.
				if (!result.Properties.Contains("adm-ActivityScopeItems"))
				{
					continue;
				}

				IList actDescrValues = result.Properties["adm-ActivityScopeItems"].Values;
				var actDescrArray = new string[actDescrValues.Count];
				for (int i = 0; i < actDescrValues.Count; ++i)
				{
					// Each scope value is cast to string, and a value of any other type makes the
					// cast throw.
					actDescrArray[i] = (string)actDescrValues[i];
				}

				Adsi.ActivityScope.ActivityScope scope = new Adsi.ActivityScope.ActivityScope(actDescrArray);
				// Rules whose scope does not contain the object are dropped.
				if (scope.IsInScope(obj))
				{
					rules.Add(result);
				}
			}

			// With no matching rules the list is empty.
			return rules;
		}
	}
}

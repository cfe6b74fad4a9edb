/*
 * Finds the business rules that apply to one directory object. It searches the subtree under the
 * configured top container for rule objects that are not explicitly disabled and whose object type
 * or additional object type equals the target's class, sorted oldest first. It then loads each
 * hit's activity scope items and keeps only the rules whose scope contains the target, preserving
 * the creation-time order.
 */
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.ActivityScope;

namespace Daldalio.Adaxes.BusinessRules
{
	internal static class BusinessRulesQueries
	{
		public static ICollection<AdmSearchResult> GetEffectiveBusinessRules(IAdmObject targetObj,
			string[] propertiesToFetch)
		{
			string objectClass = ((IADs)targetObj).Class;

			var searcher = new DirectorySearcher(null, false);

			searcher.SearchParameters.BaseObjectPath = BusinessRulesConfig.Current.TopContainerPath;
			var sb = new StringBuilder();
			// For a target of class "user" the finished filter is
			// "(&(objectCategory=adm-BusinessRule)(|(adm-ObjectType=user)(adm-AdditionalObjectType=user))(!(adm-Enabled=FALSE)))".
			sb.Append("(&(");
			sb.Append("objectCategory");
			sb.Append("=");
			sb.Append("adm-BusinessRule");
			sb.Append(")");

			sb.Append("(|");
			sb.Append("(");
			sb.Append("adm-ObjectType");
			sb.Append("=");
			sb.Append(objectClass);
			sb.Append(")");
			sb.Append("(");
			sb.Append("adm-AdditionalObjectType");
			sb.Append("=");
			sb.Append(objectClass);
			sb.Append(")");
			sb.Append(")");

			// Negating "=FALSE" rather than matching "=TRUE" lets rules with no adm-Enabled value
			// through as enabled.
			sb.Append("(!(");
			sb.Append("adm-Enabled");
			sb.Append("=FALSE");
			sb.Append("))");
			sb.Append(")");

			searcher.SearchParameters.Filter = sb.ToString();
			searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(BackendInfo.Current.Server);
			// The scope attribute is always added to the caller's list, because the loop below
			// needs it to decide applicability.
			searcher.SearchParameters.PropertiesToLoad.AddRange(
				AdsiHelper.MergeAttributeNames(propertiesToFetch,
					new string[] { "adm-ActivityScopeItems" })
			);
			searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			// Ascending whenCreated order is kept in the returned list, since rules are appended
			// in enumeration order.
			searcher.SearchParameters.Sort = new AdmSortOption("whenCreated", AdmSortDirection.Ascending);

			var effectiveBusinessRules = new List<AdmSearchResult>();
			foreach (AdmSearchResult rule in searcher)
			{
				// A rule with no activity scope items is never returned, even when its object type
				// matches.
				if (rule.Properties.Contains("adm-ActivityScopeItems"))
				{
					var valuesCollection = rule.Properties["adm-ActivityScopeItems"].Values;
					var objectTypeValues = new string[valuesCollection.Count];
					for (var i = 0; i < valuesCollection.Count; i++)
						objectTypeValues[i] = (string)valuesCollection[i];

					var ruleScope = new ActivityScope(objectTypeValues);
					// Check that the operation is applicable to the object
					if (ruleScope.IsInScope(targetObj))
						effectiveBusinessRules.Add(rule);
				}
			}

			return effectiveBusinessRules;
		}
	}
}

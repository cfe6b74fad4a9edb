/*
 * Filters search results by the adm-GroupMembershipType attribute, the only attribute it asks to
 * be loaded. An entry passes when that attribute is missing, has no values, or its first value is
 * 0. Any other first value rejects it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
	[Serializable]
	public class DirectorySearchResultAssignedGroupsFilter : DirectorySearchResultFilter
	{
		/// <summary>
		/// A new array is built on each read, so callers may change it without affecting later
		/// reads.
		/// </summary>
		public override string[] RequiredAttributes
		{
			get { return new[] { "adm-GroupMembershipType" }; }
		}

		public override bool IsMatch(AdmSearchResult searchResult)
		{
			if(searchResult == null)
			{
				throw new ArgumentNullException(nameof(searchResult));
			}
			// A result loaded without the attribute counts as a match, not a miss.
			if(!searchResult.ContainsProperty("adm-GroupMembershipType"))
			{
				return true;
			}

			IList values = AdmSearchResult.ExtractValues(searchResult, "adm-GroupMembershipType");

			// If there are no specified groups - there are 'All groups'
			if(values.IsNullOrEmpty() || values.Count == 0)
			{
				return true;
			}

			// Only the first value is read and cast to int, so a value of 3 rejects the entry.
			return (int)values[0] == 0;
		}
	}
}

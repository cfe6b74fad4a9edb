/*
 * Holds the search configuration of the web interface: object types for quick, advanced and
 * alphabetical search, the properties offered in advanced search, and the alphabets for
 * alphabetical search. All five lists are set once in the constructor and exposed as read-only
 * collections.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Search;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[System.Serializable]
	public class SearchSettings
	{
		private ReadOnlyCollection<SearchObjectType> quickSearchObjectTypes;
		private ReadOnlyCollection<SearchObjectType> advancedSearchObjectTypes;
		private ReadOnlyCollection<string> advancedSearchProperties;
		private ReadOnlyCollection<SearchObjectType> alphabeticalSearchObjectTypes;
		private ReadOnlyCollection<SearchAlphabet> alphabeticalSearchAlphabets;

		public SearchSettings(
				SearchObjectType[] quickSearchObjectTypes,
				SearchObjectType[] advancedSearchObjectTypes,
				string[] advancedSearchProperties,
				SearchObjectType[] alphabeticalSearchObjectTypes,
				SearchAlphabet[] alphabeticalSearchAlphabets)
		{
			// Each null array becomes an empty collection, so every getter returns a collection
			// that can be enumerated without a null check. The order and duplicates of the input
			// arrays are kept.
			this.quickSearchObjectTypes = new ReadOnlyCollection<SearchObjectType>(quickSearchObjectTypes ?? new SearchObjectType[0]);
			this.advancedSearchObjectTypes = new ReadOnlyCollection<SearchObjectType>(advancedSearchObjectTypes ?? new SearchObjectType[0]);
			// Advanced search properties are kept as plain strings exactly as passed; nothing here
			// trims or validates them.
			this.advancedSearchProperties = new ReadOnlyCollection<string>(advancedSearchProperties ?? new string[0]);
			this.alphabeticalSearchObjectTypes = new ReadOnlyCollection<SearchObjectType>(alphabeticalSearchObjectTypes ?? new SearchObjectType[0]);
			this.alphabeticalSearchAlphabets = new ReadOnlyCollection<SearchAlphabet>(alphabeticalSearchAlphabets ?? new SearchAlphabet[0]);
		}

		public ReadOnlyCollection<SearchObjectType> QuickSearchObjectTypes
		{
			get
			{
				return this.quickSearchObjectTypes;
			}
		}

		public ReadOnlyCollection<SearchObjectType> AdvancedSearchObjectTypes
		{
			get
			{
				return this.advancedSearchObjectTypes;
			}
		}

		public ReadOnlyCollection<string> AdvancedSearchProperties
		{
			get
			{
				return this.advancedSearchProperties;
			}
		}

		public ReadOnlyCollection<SearchObjectType> AlphabeticalSearchObjectTypes
		{
			get
			{
				return this.alphabeticalSearchObjectTypes;
			}
		}

		public ReadOnlyCollection<SearchAlphabet> AlphabeticalSearchAlphabets
		{
			get
			{
				return this.alphabeticalSearchAlphabets;
			}
		}
	}
}

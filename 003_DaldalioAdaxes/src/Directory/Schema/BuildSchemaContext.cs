using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	public class BuildSchemaContext
	{
		private readonly IDictionary<SyntaxIdentifier, Syntax> syntaxesMap;
		/// <summary>
		/// The combination list must stay sorted by this comparer, because ConvertForestsToArray
		/// relies on a binary search.
		/// </summary>
		private readonly SortedStringListComparer forestCombinationsComparer = new SortedStringListComparer();
		private readonly List<IList<string>> forestСombinations = new List<IList<string>>();

		public BuildSchemaContext(IDictionary<SyntaxIdentifier, Syntax> syntaxesMap)
		{
			ExceptionHelper.ThrowIfNull(syntaxesMap, nameof(syntaxesMap));
			this.syntaxesMap = syntaxesMap;
		}

		/// <summary>
		/// The lookup order is the exact id, then the same type without options, then the base
		/// syntax without options, and finally Syntax.Unknown, so the result is never null.
		/// </summary>
		public Syntax GetSyntax(SyntaxIdentifier syntaxId)
		{
			// Checks the map for the key with and without the options,
			// then falls back to the base syntax.

			if (this.syntaxesMap.TryGetValue(syntaxId, out var result))
				return result;

			if (syntaxId.Options != SyntaxTypeOptions.None)
				if (this.syntaxesMap.TryGetValue(new SyntaxIdentifier(syntaxId.Type, SyntaxTypeOptions.None), out result))
					return result;

			SyntaxType baseSyntax = syntaxId.Type.GetBaseSyntax();
			if (baseSyntax != syntaxId.Type)
				if (this.syntaxesMap.TryGetValue(new SyntaxIdentifier(baseSyntax, SyntaxTypeOptions.None), out result))
					return result;

			return Syntax.Unknown;
		}

		/// <summary>
		/// Interns forest lists: equal combinations, compared case-insensitively, return the same
		/// shared array instance. A null list gives an empty array that is not stored.
		/// </summary>
		public string[] ConvertForestsToArray(IList<string> forests)
		{
			if(forests == null)
				return Array.Empty<string>();

			int index = forestСombinations.BinarySearch(forests, forestCombinationsComparer);
			if (index < 0)
			{
				index = ~index;
				var newEntry = forests.ToArray();
				// Inserting at the complement of the search result keeps the list sorted for later
				// searches.
				forestСombinations.Insert(index, newEntry);
				return newEntry;
			}
			else
			{
				// The cast holds because only arrays are ever inserted.
				return (string[])forestСombinations[index];
			}
		}

		/// <summary>
		/// Comparer for combination of strings in forestСombinations.
		/// </summary>
		/// <remarks>
		/// Items are compared one by one, ignoring case. If list a contains 'aaa' and list b contains 'aaa', 'bbb',
		/// list b is greater than list a.
		/// </remarks>
		private class SortedStringListComparer : Comparer<IList<string>>
		{
			/// <summary>
			/// A shorter list that is a prefix of the other sorts first, for example ["a"] comes
			/// before ["a","b"]; element order matters, so the inputs should already be sorted.
			/// </summary>
			public override int Compare(IList<string> x, IList<string> y)
			{
				for (int i = 0; i < x.Count; i++)
				{
					if (i >= y.Count)
						return 1;
					var closerX = x[i];
					var closerY = y[i];

					int compareResult = StringComparer.OrdinalIgnoreCase.Compare(closerX, closerY);
					if (compareResult != 0)
						return compareResult;
				}

				return x.Count == y.Count
					? 0
					: -1;
			}
		}
	}
}

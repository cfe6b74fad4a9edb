/*
 * Copies, compares and merges string dictionaries keyed by section and field name. Every
 * dictionary these methods create uses an ordinal case-insensitive key comparer, whatever comparer
 * the source had. Nested values are copied one level deep into fresh dictionaries, so edits to a
 * copy do not reach the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers
{
	static class SectionFieldsExtensions
	{
		internal static Dictionary<string, Dictionary<string, string>> GetCopy(this Dictionary<string, Dictionary<string, string>> self)
		{
			var result = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			if (self == null)
			{
				return result;
			}

			foreach (var pair in self)
			{
				// A null inner dictionary becomes an empty one, because GetCopy returns an empty
				// result for null. Keys that are equal when case is ignored make Add throw
				// ArgumentException.
				result.Add(pair.Key, pair.Value.GetCopy());
			}

			return result;
		}

		internal static void CopyTo(this Dictionary<string, Dictionary<string, string>> self, Dictionary<string, Dictionary<string, string>> target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			target.Clear();

			foreach (var pair in self)
			{
				target.Add(pair.Key, pair.Value.GetCopy());
			}
		}

		internal static Dictionary<string, string> GetCopy(this Dictionary<string, string> self)
		{
			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (self == null)
			{
				return result;
			}
			self.CopyTo(result);
			return result;
		}

		internal static void CopyTo(this Dictionary<string, string> self, Dictionary<string, string> target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			target.Clear();

			if (self == null)
			{
				return;
			}
			foreach (var pair in self)
			{
				target.Add(pair.Key, pair.Value);
			}
		}

		internal static bool EqualTo(this Dictionary<string, string> self, Dictionary<string, string> second)
		{
			if (self == null && second == null)
			{
				return true;
			}
			if (self == null)
			{
				return false;
			}
			if (second == null)
			{
				return false;
			}

			// Keys are looked up with the comparer of second, and values are compared ordinally.
			// With equal counts, the dictionaries are equal when every key of self is found in
			// second with an equal value.
			if (self.Count != second.Count)
			{
				return false;
			}

			string value;
			foreach (var pair in self)
			{
				if (second.TryGetValue(pair.Key, out value) == false)
				{
					return false;
				}
				if (value != pair.Value)
				{
					return false;
				}
			}

			return true;
		}

		internal static Dictionary<string, string> WithDefaults(this Dictionary<string, string> self, Dictionary<string, string> defaults)
		{
			if (defaults == null)
			{
				throw new ArgumentNullException("defaults");
			}
			if (self == null)
			{
				return defaults.GetCopy();
			}

			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			// Union yields the keys of defaults first, so a key in both keeps the spelling from
			// defaults. For example, defaults {Title: A} and self {title: B} give one key, Title,
			// and the case-insensitive search below sets its value to B from self.
			var union = defaults.Keys.Union(self.Keys, StringComparer.OrdinalIgnoreCase);

			foreach (var key in union)
			{
				var selfKey = self.Keys.FirstOrDefault(k => StringComparer.OrdinalIgnoreCase.Equals(k, key));
				result[key] = selfKey != null ? self[selfKey] : defaults[key];
			}

			return result;
		}
	}
}

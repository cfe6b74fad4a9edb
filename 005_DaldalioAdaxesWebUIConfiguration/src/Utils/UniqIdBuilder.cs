/*
 * Returns probe unchanged when no id equals it ignoring case. Otherwise it returns a free name of
 * the form root-number, built from the ids that share probe's root. A probe without a numeric
 * suffix, or one whose number overflows ulong, is retried with -1 appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	internal class UniqIdBuilder
	{
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
		private static readonly Regex rx = new Regex(@"(?<txt>.*)-(?<slug>\d+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		internal static string Build(string probe, params string[] ids)
		{
			try
			{
				if (ids.Contains(probe, cmp)) // имя занято
				{
					var m = rx.Match(probe);
					if (!m.Success)
					{
						return Build(probe + "-1", ids);
					}

					var root = m.Groups["txt"].Value;
					var slugs = new List<ulong>(ids.Count());
					foreach (var id in ids)
					{
						m = rx.Match(id);
						// если нашли под-ид,
						if (m.Success && cmp.Equals(root, m.Groups["txt"].Value))
						{
							// то добавим его числовую часть
							slugs.Add(GetULong(m.Groups["slug"].Value));
						}
					}

					slugs = slugs.Distinct().ToList();
					slugs.Sort();
					
					// Starts after the smallest used number and walks up to the first gap. With
					// ids {a, a-1, a-3} and probe a, the retry a-1 gives slugs [1,3]; lz is 2,
					// which stops before 3, giving a-2.
					var lz = slugs[0] + 1;
					for (var i = 1; i < slugs.Count; i++)
					{
						if (lz < slugs[i]) break;
						++lz;
					}
					
					var r = root + "-" + lz.ToString(CultureInfo.InvariantCulture);
					return r;
				}
				return probe;
			}
			catch
			{
				return Build(probe + "-1", ids);
			}
		}

		private static ulong GetULong(string text)
		{
			return ulong.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
		}
	}
}

/*
 * Schema item for matching rules, with a fixed static table of four known rules that GetAll
 * exposes.
 */
using System;

namespace Daldalio.Adaxes.Directory.Schema
{
	[Serializable]
	public class MatchingRule : DirectorySchemaItem
	{
		public MatchingRule(string oid, string name) : base(oid, name, null)
		{
		}

		public static MatchingRule[] GetAll()
		{
			// Clone returns a new array so callers cannot replace entries in the shared table,
			// though the rule objects themselves are shared.
			return (MatchingRule[])all.Clone();
		}

		#region Private fields.

		private static MatchingRule[] all =
		{
			new MatchingRule("1.2.840.113556.1.4.803", "IntegerBitAndMatch"),
			new MatchingRule("1.2.840.113556.1.4.804", "IntegerBitAndOR"),
			new MatchingRule("1.2.840.113556.1.4.1941", "InChainMatch"),
			new MatchingRule("1.2.840.113556.1.4.2253", "DNWithDataMatch"),
		};
		#endregion
	}
}

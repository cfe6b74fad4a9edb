/*
 * Extensible-match filter leaf for the DSML "extensibleMatch" element, adding an optional matching
 * rule and a flag that XmlSerializer writes as the "dnAttributes" attribute. Name and value come
 * from AttributeValueAssertion, and both added members take part in equality and hashing.
 */
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = ExtensibleMatchFilterItem.ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class ExtensibleMatchFilterItem : AttributeValueAssertion
	{
		public const string ElementName = "extensibleMatch";

		#region Fields
		/// <summary>
		/// False unless a constructor or the setter assigns it; the constructors without this
		/// argument leave it false.
		/// </summary>
		private bool dnAttributes;
		/// <summary>
		/// May stay null; it then hashes as 0 and only equals another null rule.
		/// </summary>
		private string matchingRule;
		#endregion

		#region Construction
		public ExtensibleMatchFilterItem()
			: base()
		{
		}

		public ExtensibleMatchFilterItem(string name, DsmlValue value) : base(name, value)
		{}

		public ExtensibleMatchFilterItem(string name, DsmlValue value, string matchingRule)
			: base(name, value)
		{
			this.matchingRule = matchingRule;
		}

		public ExtensibleMatchFilterItem(string name, DsmlValue value, string matchingRule, bool dnAttributes)
			: base(name, value)
		{
			this.dnAttributes = dnAttributes;
			this.matchingRule = matchingRule;
		}
		#endregion

		#region Overriden Object members
		public override bool Equals(object obj)
		{
			// The base check must pass first, so a mismatch in name or value ends the comparison
			// before the two added members are read.
			if (!base.Equals(obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;

			var other = obj as ExtensibleMatchFilterItem;
			if (other == null)
				return false;

			// The rule is compared ordinally, so rule names that differ only in case don't match.
			return this.DNAttributes == other.DNAttributes && StringComparer.Ordinal.Equals(this.MatchingRule, other.MatchingRule);
		}

		public override int GetHashCode()
		{
			// A null rule adds 0; the flag's hash and a fixed constant are XORed in with the base
			// hash.
			return base.GetHashCode()
				^ this.DNAttributes.GetHashCode()
				^ (this.MatchingRule == null ? 0 : StringComparer.Ordinal.GetHashCode(this.MatchingRule))
				^ -29254940;
		}
		#endregion

		#region Properties
		#region DNAttributes
		[XmlAttribute("dnAttributes")]
		public bool DNAttributes
		{
			get { return this.dnAttributes; }
			set { this.dnAttributes = value; }
		}
		#endregion

		#region MatchingRule
		[XmlAttribute("matchingRule")]
		public string MatchingRule
		{
			get { return this.matchingRule; }
			set { this.matchingRule = value; }
		}
		#endregion
		#endregion
	}
}

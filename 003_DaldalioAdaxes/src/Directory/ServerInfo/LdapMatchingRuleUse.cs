using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	#region LdapMatchingRuleUse

	/// <summary>
	/// Representation of matching rule use.
	/// </summary>
	[Serializable]
	public class LdapMatchingRuleUse : LdapSchemaItem
	{
		/// <summary>
		/// Holds attribute identifier strings until FinalConstruct, then LdapAttributeType objects
		/// that AppliesToAttributes casts.
		/// </summary>
		private object[] applies;

		#region Constructors

		internal LdapMatchingRuleUse(SchemaParserItem item)
			: base(item)
		{
			this.applies = item.Applies;
		}

		internal LdapMatchingRuleUse(LdapMatchingRuleUse other)
			: base(other)
		{
			// Reads the resolved attributes, so the source must already be completed; the clone
			// keeps identifiers for its own resolution.
			this.applies = LdapSchemaItem.ToStringArray(other.AppliesToAttributes);
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Gets attributes that the rule is amended to apply.
		/// </summary>
		/// <returns>Collection of LdapAttributeType instances.</returns>
		public ReadOnlyCollection<LdapAttributeType> AppliesToAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.applies); }
		}

		#endregion

		#region LdapSchemaItem abstract members

		/// <summary>
		/// Makes the further construction steps. This method can be used by super classes.
		/// </summary>
		/// <param name="schema">The schema for which all cross references must be resolved</param>
		/// <exception cref="System.ArgumentNullException"><c>schema</c> is null.</exception>
		protected internal override void FinalConstruct(ILdapSchema schema)
		{
			base.FinalConstruct(schema);

			this.applies = LdapAttributeType.ToArray(this.applies, schema);
		}

		/// <summary>
		/// Clones this schema item.
		/// </summary>
		protected internal override LdapSchemaItem Clone()
		{
			return new LdapMatchingRuleUse(this);
		}

		#endregion
	}
	#endregion	//	LdapMatchingRuleUse
}

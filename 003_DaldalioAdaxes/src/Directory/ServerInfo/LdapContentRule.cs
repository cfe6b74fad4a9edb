/*
 * Holds a content rule's auxiliary classes and its required, optional and precluded attributes.
 * They start as raw strings from the schema parser and become resolved schema objects after
 * FinalConstruct. The copy and merge constructors go through InitFrom, so a copied or merged rule
 * is back in the string form and needs its own FinalConstruct before the typed properties can be
 * read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	#region LdapContentRule

	/// <summary>
	/// Representation of the schema content rule.
	/// </summary>
	/// <seealso cref='https://tools.ietf.org/html/rfc4512#section-4.2.6'/>
	[Serializable]
	public class LdapContentRule : LdapSchemaItem
	{
		/// <summary>
		/// Each array holds names or identifiers as strings until FinalConstruct swaps in typed
		/// arrays. Any of them may be null, which CreateSimilar checks for.
		/// </summary>
		private object[] auxiliary;
		private object[] required;
		private object[] optional;
		private object[] precluded;

		#region Constructors

		internal LdapContentRule(SchemaParserItem item)
			: base(item)
		{
			this.auxiliary = item.Auxiliary;
			this.required  = item.Required;
			this.optional  = item.Optional;
			this.precluded = item.Precluded;
		}

		internal LdapContentRule(LdapContentRule other)
			: base(other)
		{
			InitFrom(other);
		}

		internal LdapContentRule(LdapContentRule cr1, LdapContentRule cr2)
			: base(cr1, cr2)
		{
			InitFrom(cr1);
			// A completed cr2 holds resolved objects, so its lists are read back as strings
			// through the properties before merging. An uncompleted cr2 is merged from its raw
			// arrays. Either way, entries are compared case-insensitively and the result holds
			// strings.
			if (cr2.IsConstructionCompleted)
			{
				this.auxiliary = LdapSchemaItem.Merge(
					this.auxiliary,
					LdapSchemaItem.ToStringArray(cr2.AuxiliaryClasses),
					StringComparer.OrdinalIgnoreCase);

				this.required = LdapSchemaItem.Merge(
					this.required,
					LdapSchemaItem.ToStringArray(cr2.RequiredAttributes),
					StringComparer.OrdinalIgnoreCase);

				this.optional = LdapSchemaItem.Merge(
					this.optional,
					LdapSchemaItem.ToStringArray(cr2.OptionalAttributes),
					StringComparer.OrdinalIgnoreCase);

				this.precluded = LdapSchemaItem.Merge(
					this.precluded,
					LdapSchemaItem.ToStringArray(cr2.PrecludedAttributes),
					StringComparer.OrdinalIgnoreCase);
			}
			else
			{
				this.auxiliary = LdapSchemaItem.Merge(this.auxiliary, cr2.auxiliary, StringComparer.OrdinalIgnoreCase);
				this.required  = LdapSchemaItem.Merge(this.required,  cr2.required,  StringComparer.OrdinalIgnoreCase);
				this.optional  = LdapSchemaItem.Merge(this.optional,  cr2.optional,  StringComparer.OrdinalIgnoreCase);
				this.precluded = LdapSchemaItem.Merge(this.precluded, cr2.precluded, StringComparer.OrdinalIgnoreCase);
			}
		}

		#endregion

		#region LdapSchemaItem overrides

		/// <summary>
		/// Resolves each raw array against schema. The auxiliary list becomes object classes and
		/// the other three become attribute types.
		/// </summary>
		protected internal override void FinalConstruct(ILdapSchema schema)
		{
			base.FinalConstruct(schema);
			this.auxiliary = LdapObjectClass.ToArray(this.auxiliary, schema);
			this.required  = LdapAttributeType.ToArray(this.required,  schema);
			this.optional  = LdapAttributeType.ToArray(this.optional,  schema);
			this.precluded = LdapAttributeType.ToArray(this.precluded, schema);
		}

		protected internal override LdapSchemaItem Clone()
		{
			return new LdapContentRule(this);
		}

		protected internal override LdapSchemaItem Merge(LdapSchemaItem item)
		{
			// item is expected to be a content rule; any other type reaches the merging
			// constructor as null.
			return new LdapContentRule(this, item as LdapContentRule);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets auxiliary object classes that may augment entries described
		/// by structural object class.
		/// </summary>
		/// <returns>Collection of the auxiliary object classes.</returns>
		public ReadOnlyCollection<LdapObjectClass> AuxiliaryClasses
		{
			// The cast relies on FinalConstruct having stored an LdapObjectClass array. The three
			// attribute properties below rely on it the same way.
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapObjectClass[])this.auxiliary); }
		}

		/// <summary>
		/// Gets attributes which entries must include.
		/// </summary>
		/// <returns>Collection of the required attributes.</returns>
		public ReadOnlyCollection<LdapAttributeType> RequiredAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.required); }
		}

		/// <summary>
		/// Gets attributes that entries may include in addition to required attributes.
		/// </summary>
		/// <returns>Collection of the optional attributes.</returns>
		public ReadOnlyCollection<LdapAttributeType> OptionalAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.optional); }
		}

		/// <summary>
		/// Gets attributes which entries MUST NOT include.
		/// </summary>
		/// <returns>Collection of the precluded attributes.</returns>
		public ReadOnlyCollection<LdapAttributeType> PrecludedAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.precluded); }
		}

		#endregion

		#region Internal methods

		internal LdapContentRule CreateSimilar(string name, string oid)
		{
			// Builds a rule with one name and the given identifier, then gives it shallow copies
			// of this rule's arrays. Replacing an entry in either rule leaves the other untouched,
			// but the elements themselves are shared.
			SchemaParserItem item = new SchemaParserItem();
			item.names  = new string[] { name };
			item.id     = oid;

			LdapContentRule res = new LdapContentRule(item);
			if (auxiliary != null)
			{
				res.auxiliary = (object[])auxiliary.Clone();
			}
			if (required != null)
			{
				res.required = (object[])required.Clone();
			}
			if (optional != null)
			{
				res.optional = (object[])optional.Clone();
			}
			if (precluded != null)
			{
				res.precluded = (object[])precluded.Clone();
			}
			return res;
		}

		#endregion

		#region Private methods

		private void InitFrom(LdapContentRule other)
		{
			// Reading through the properties turns resolved objects back into strings. The other
			// branch shares other's array instances rather than copying them.
			if (other.IsConstructionCompleted)
			{
				this.auxiliary = LdapSchemaItem.ToStringArray(other.AuxiliaryClasses);
				this.required  = LdapSchemaItem.ToStringArray(other.RequiredAttributes);
				this.optional  = LdapSchemaItem.ToStringArray(other.OptionalAttributes);
				this.precluded = LdapSchemaItem.ToStringArray(other.PrecludedAttributes);
			}
			else
			{
				this.auxiliary = other.auxiliary;
				this.required  = other.required;
				this.optional  = other.optional;
				this.precluded = other.precluded;
			}
		}

		#endregion
	}
	#endregion	//	LdapContentRule
}

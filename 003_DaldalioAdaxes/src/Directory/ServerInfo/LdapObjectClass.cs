using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	#region LdapObjectClass

	/// <summary>
	/// Representation of the object class.
	/// </summary>
	/// <seealso cref='https://tools.ietf.org/html/rfc4512#section-4.1.1'/>
	[Serializable]
	public class LdapObjectClass : LdapSchemaItem
	{
		/// <summary>
		/// Reference arrays hold identifier strings before FinalConstruct and resolved objects
		/// after it; Superiors and the attribute properties only work afterwards.
		/// </summary>
		private object[] superiors;
		private object[] required;
		private object[] optional;
		private ObjectClassKind kind;

		#region Constructors

		internal LdapObjectClass(SchemaParserItem item)
			:base(item)
		{
			this.superiors = item.Superiors;
			this.required  = item.Required;
			this.optional  = item.Optional;
			this.kind      = item.Kind;
		}

		internal LdapObjectClass(LdapObjectClass other)
			: base(other)
		{
			InitFrom(other);
		}

		/// <summary>
		/// Merges two definitions of one class: each list becomes the case-insensitive union of
		/// both, and kind is taken from oc1 only.
		/// </summary>
		internal LdapObjectClass(LdapObjectClass oc1, LdapObjectClass oc2)
			: base(oc1, oc2)
		{
			InitFrom(oc1);
			// A completed oc2 holds resolved objects, so its lists are converted back to strings
			// before merging.
			if (oc2.IsConstructionCompleted)
			{
				this.superiors = LdapSchemaItem.Merge(
					this.superiors,
					LdapSchemaItem.ToStringArray(oc2.Superiors),
					StringComparer.OrdinalIgnoreCase);

				this.required = LdapSchemaItem.Merge(
					this.required,
					LdapSchemaItem.ToStringArray(oc2.RequiredAttributes),
					StringComparer.OrdinalIgnoreCase);

				this.optional = LdapSchemaItem.Merge(
					this.optional,
					LdapSchemaItem.ToStringArray(oc2.OptionalAttributes),
					StringComparer.OrdinalIgnoreCase);
			}
			else
			{
				this.superiors = LdapSchemaItem.Merge(this.superiors, oc2.superiors, StringComparer.OrdinalIgnoreCase);
				this.required  = LdapSchemaItem.Merge(this.required,  oc2.required,  StringComparer.OrdinalIgnoreCase);
				this.optional  = LdapSchemaItem.Merge(this.optional,  oc2.optional,  StringComparer.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Copies a class and adds extra superior names, skipping names already present regardless
		/// of case.
		/// </summary>
		internal LdapObjectClass(LdapObjectClass oc, string[] extraParents)
			: base(oc)
		{
			InitFrom(oc);
			this.superiors = LdapSchemaItem.Merge(
				this.superiors,
				extraParents,
				StringComparer.OrdinalIgnoreCase);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the superior object classes of this class.
		/// </summary>
		/// <returns>Collection of the superior object classes.</returns>
		public ReadOnlyCollection<LdapObjectClass> Superiors
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapObjectClass[])this.superiors); }
		}

		/// <summary>
		/// Gets sets of attributes which entries of this class must have.
		/// </summary>
		/// <returns>Collection of the required attributes.</returns>
		public ReadOnlyCollection<LdapAttributeType> RequiredAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.required); }
		}

		/// <summary>
		/// Gets sets of attributes which entries of this class may have other
		/// than required.
		/// </summary>
		/// <returns>Collection of the optional attributes.</returns>
		public ReadOnlyCollection<LdapAttributeType> OptionalAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.optional); }
		}

		/// <summary>
		/// Gets object class kind.
		/// </summary>
		/// <returns>One of the ObjectClassKind enumeration members.</returns>
		public ObjectClassKind Kind
		{
			get { return this.kind; }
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

			this.superiors = ToArray(this.superiors, schema);
			this.required  = LdapAttributeType.ToArray(this.required, schema);
			this.optional  = LdapAttributeType.ToArray(this.optional, schema);
		}

		/// <summary>
		/// Clones this schema item.
		/// </summary>
		protected internal override LdapSchemaItem Clone()
		{
			return new LdapObjectClass(this);
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Return the stored arrays as they are: strings before FinalConstruct, resolved objects
		/// after it.
		/// </summary>
		protected object[] GetRawSuperiors()
		{
			return this.superiors;
		}

		protected object[] GetRawRequiredAttributes()
		{
			return this.required;
		}

		protected object[] GetRawOptionalAttributes()
		{
			return this.optional;
		}
		#endregion

		#region Internal static methods

		/// <summary>
		/// Creates an array containing LdapObjectClass instances, which object
		/// identifiers are presented in the items values.
		/// </summary>
		/// <param name="items">An array containing string object identifiers.</param>
		/// <param name="schema">Source schema.</param>
		/// <returns>An array of the LdapObjectClass objects.</returns>
		internal static LdapObjectClass[] ToArray(object[] items, ILdapSchema schema)
		{
			LdapObjectClass[] result = null;
			if (items != null)
			{
				result = new LdapObjectClass[items.Length];
				for (int i = 0; i < items.Length; i++)
				{
					result[i] = schema.GetObjectClass((string)items[i]);
				}
			}
			return result;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Leaves this instance holding identifiers so it can go through its own FinalConstruct;
		/// unfinished arrays are shared, not copied.
		/// </summary>
		private void InitFrom(LdapObjectClass other)
		{
			if (other.IsConstructionCompleted)
			{
				this.superiors = LdapSchemaItem.ToStringArray(other.Superiors);
				this.required  = LdapSchemaItem.ToStringArray(other.RequiredAttributes);
				this.optional  = LdapSchemaItem.ToStringArray(other.OptionalAttributes);
			}
			else
			{
				this.superiors = other.superiors;
				this.required  = other.required;
				this.optional  = other.optional;
			}
			this.kind = other.kind;
		}

		#endregion
	}
	#endregion	//	LdapObjectClass
}

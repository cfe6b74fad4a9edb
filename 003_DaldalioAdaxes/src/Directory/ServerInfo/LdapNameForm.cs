using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	#region LdapNameForm

	/// <summary>
	/// Representation of the name form.
	/// </summary>
	/// <seealso cref='https://tools.ietf.org/html/rfc4512#section-4.2.7.2'/>
	[Serializable]
	public class LdapNameForm : LdapSchemaItem
	{
		/// <summary>
		/// objectClass holds an identifier string before FinalConstruct and an LdapObjectClass
		/// afterwards; the lists follow the same pattern.
		/// </summary>
		private object objectClass;
		private object[] required;
		private object[] optional;

		#region Constructors

		internal LdapNameForm(SchemaParserItem item)
			: base(item)
		{
			this.objectClass = item.ObjectClass;
			this.required    = item.Required;
			this.optional    = item.Optional;
		}

		/// <summary>
		/// Reads resolved properties, so the source must have completed FinalConstruct; its values
		/// are turned back into identifiers.
		/// </summary>
		internal LdapNameForm(LdapNameForm other)
			: base(other)
		{
			this.objectClass = other.ObjectClass.ObjectIdentifier;
			this.required    = LdapSchemaItem.ToStringArray(other.RequiredAttributes);
			this.optional    = LdapSchemaItem.ToStringArray(other.OptionalAttributes);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the object class used for naming.
		/// </summary>
		/// <returns>The object class the naming rule is being compared against.</returns>
		public LdapObjectClass ObjectClass
		{
			get { return (LdapObjectClass)this.objectClass; }
		}

		/// <summary>
		/// Gets required naming attributes.
		/// </summary>
		/// <returns>The collection of the required attributes</returns>
		public ReadOnlyCollection<LdapAttributeType> RequiredAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.required); }
		}

		/// <summary>
		/// Gets optional naming attributes.
		/// </summary>
		/// <returns>The collection of the optional attributes</returns>
		public ReadOnlyCollection<LdapAttributeType> OptionalAttributes
		{
			get { return LdapSchemaItem.ToReadOnlyCollection((LdapAttributeType[])this.optional); }
		}
		#endregion

		#region LdapSchemaItem overrides

		protected internal override void FinalConstruct(ILdapSchema schema)
		{
			// Checked here because the schema is used directly, not only through the base call.
			if (schema == null)
			{
				throw new ArgumentNullException("schema");
			}

			base.FinalConstruct(schema);
			this.objectClass = schema.GetObjectClass((string)this.objectClass);
			this.required    = LdapAttributeType.ToArray(this.required, schema);
			this.optional    = LdapAttributeType.ToArray(this.optional, schema);
		}

		protected internal override LdapSchemaItem Clone()
		{
			return new LdapNameForm(this);
		}
		#endregion
	}
	#endregion	//	LdapNameForm
}

using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	#region LdapMatchingRule

	/// <summary>
	/// Representation of the matching rule used to compare attribute values.
	/// </summary>
	/// <seealso cref='https://tools.ietf.org/html/rfc4512#section-4.2.15'/>
	[Serializable]
	public class LdapMatchingRule : LdapSchemaItem
	{
		/// <summary>
		/// Holds the syntax identifier string until FinalConstruct, then the LdapAttributeSyntax
		/// instance; Syntax casts and needs the resolved form.
		/// </summary>
		private object syntax;

		#region Constructors

		internal LdapMatchingRule(SchemaParserItem item)
			: base(item)
		{
			this.syntax = item.Syntax;
		}

		internal LdapMatchingRule(LdapMatchingRule other)
			: base(other)
		{
			// Stores back only the identifier so the clone resolves its syntax again in its own
			// FinalConstruct.
			this.syntax = other.Syntax.ObjectIdentifier;
		}

		/// <summary>
		/// Builds a rule from code; name must be neither null nor empty, and the syntax is resolved
		/// at once rather than in FinalConstruct.
		/// </summary>
		internal LdapMatchingRule(
			string oid,
			string name,
			string syntax
			)
			: base(oid, null, new string[] { name }, false, null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.syntax = LdapAttributeSyntax.Acquire(syntax, null, true, null);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the object containing information about the matching rule syntax.
		/// </summary>
		/// <returns>The LdapAttributeSyntax class instance that contains information about the matching rule syntax.</returns>
		public LdapAttributeSyntax Syntax
		{
			get { return (LdapAttributeSyntax)this.syntax; }
		}
		#endregion

		#region LdapSchemaItem Overrides

		protected internal override void FinalConstruct(ILdapSchema schema)
		{
			base.FinalConstruct(schema);
			this.syntax = LdapAttributeSyntax.Acquire((string)this.syntax, null, true, null);
		}

		protected internal override LdapSchemaItem Clone()
		{
			return new LdapMatchingRule(this);
		}

		#endregion
	}
	#endregion	//	LdapMatchingRule
}

using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web
{
	namespace ManageDirectory
	{
		/// <summary>
		/// Represents the schema information for a particular property.
		/// </summary>
		public class PropertySchemaInfo
		{
			/// <summary>
			/// All fields are readonly, so an instance is an immutable snapshot of the attribute's
			/// schema.
			/// </summary>
			private readonly bool isRdnType;
			private readonly NtdsSyntax syntax;
			private readonly bool multiValued;
			private readonly bool required;
			private readonly int minLength;
			private readonly int maxLength;


			/// <summary>
			/// Initializes a new instance of the <see cref="PropertySchemaInfo"/> class.
			/// </summary>
			/// <param name="isRdnType">if set to <c>true</c> indicates that property is Rdn type.</param>
			/// <param name="syntax">The syntax of this property.</param>
			/// <param name="multiValued">if set to <c>true</c> indicates that property is multivalued.</param>
			/// <param name="required">if set to <c>true</c> indicates that property is required.</param>
			/// <param name="minLength">The minimum length.</param>
			/// <param name="maxLength">The maximum length.</param>
			public PropertySchemaInfo(
				bool isRdnType,
				NtdsSyntax syntax,
				bool multiValued,
				bool required,
				int minLength,
				int maxLength)
			{
				this.isRdnType = isRdnType;
				this.syntax = syntax;
				// An RDN attribute is never reported as multivalued, even when the schema says it
				// is, because the object name holds exactly one value.
				this.multiValued = multiValued && !isRdnType;
				this.required = required;
				// Lengths are stored as given; the constructor does not check that minLength is
				// not greater than maxLength.
				this.minLength = minLength;
				this.maxLength = maxLength;
			}

			/// <summary>
			/// Gets a value indicating whether property is RDN type.
			/// </summary>
			public bool IsRdnType
			{
				get { return isRdnType; }
			}

			/// <summary>
			/// Gets the syntax.
			/// </summary>
			public NtdsSyntax Syntax
			{
				get { return syntax; }
			}

			/// <summary>
			/// Gets a value indicating whether property is multivalued.
			/// </summary>
			public bool MultiValued
			{
				get { return multiValued; }
			}

			/// <summary>
			/// Gets  a value indicating whether property is required.
			/// </summary>
			public bool Required
			{
				get { return required; }
			}

			/// <summary>
			/// Gets the minimum length.
			/// </summary>
			public int MinLength
			{
				get { return minLength; }
			}

			/// <summary>
			/// Gets the maximum length.
			/// </summary>
			public int MaxLength
			{
				get { return maxLength; }
			}
		}
	}
}

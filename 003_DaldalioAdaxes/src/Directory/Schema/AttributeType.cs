using System;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	#region AttributeType // Item is Serializable, without any references to ADSI API.

	/// <summary>
	/// Serializable with the resolved Syntax left out; after deserialization Syntax throws until
	/// AfterInit resolves it again from syntaxId.
	/// </summary>
	[Serializable]
	public class AttributeType : DirectorySchemaItem
	{
		private readonly string displayName;
		private readonly Guid guid;
		private readonly SyntaxIdentifier syntaxId;
		[NonSerialized]
		private Syntax syntax;
		private readonly AttributeTypeOptions optionsAzureAD;
		private readonly AttributeTypeOptions optionsOnPremise;
		private readonly int? rangeLower;
		private readonly int? rangeUpper;

		public AttributeType(AttributeTypeBuilder builder, BuildSchemaContext context)
			: base(builder, context)
		{
			ExceptionHelper.ThrowIfNull(builder, nameof(builder));
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			this.displayName = builder.GetDisplayNameSafe();
			this.guid        = builder.Guid;

			this.syntaxId = builder.SyntaxId;
			// Resolved once here against the context's syntax map; an unmatched id yields
			// Syntax.Unknown rather than null.
			this.syntax   = context.GetSyntax(this.syntaxId);

			this.optionsAzureAD  = builder.OptionsAzureAD;
			this.optionsOnPremise = builder.OptionsOnPremise;

			this.rangeLower = builder.RangeLower;
			this.rangeUpper = builder.RangeUpper;
		}

		#region Public read-only properties

		/// <summary>
		/// DisplayName (LDAP DisplayName property) is derived from  cn (LDAP CommonName property).
		/// For example, Active Directory Domain Services does not have cn equal to accountExpires, but has DisplayName equal to Account-Expires
		/// </summary>
		/// <remarks>see https://msdn.microsoft.com/en-us/library/ms680994.aspx and http://msdn.microsoft.com/en-us/library/ms684030.aspx </remarks>
		public string DisplayName => displayName;

		public Guid Guid => guid;

		/// <summary>
		/// Schema type
		/// </summary>
		/// <exception cref="InvalidOperationException">If cache is outdated.</exception>
		public Syntax Syntax => syntax 
			?? throw new InvalidOperationException();

		public bool SingleValued => GetOptionValue(AttributeTypeOptions.SingleValued);

		public bool CanRead => GetOptionValue(AttributeTypeOptions.CanRead);

		public bool CanWrite => GetOptionValue(AttributeTypeOptions.CanWrite);

		public bool CanWriteOnCreate => GetOptionValue(AttributeTypeOptions.CanWriteOnCreate);

		/// <summary>
		/// if true, the attribute should be copied to a new object when CopyObject() method is called.
		/// </summary>
		public bool ShouldCopy => GetOptionValue(AttributeTypeOptions.ShouldCopy);

		public bool ShowInAdvancedViewOnly => GetOptionValue(AttributeTypeOptions.ShowInAdvancedViewOnly);

		/// <summary>
		/// The union of both directory kinds, so a flag set for either kind reads as true through
		/// the boolean properties below.
		/// </summary>
		public AttributeTypeOptions Options => optionsAzureAD | optionsOnPremise;

		public AttributeTypeOptions OptionsAzureAD => optionsAzureAD;

		public AttributeTypeOptions OptionsOnPremise => optionsOnPremise;

		public int? RangeLower => rangeLower;

		public int? RangeUpper => rangeUpper;

		#endregion

		/// <summary>
		/// Must be called after deserialization, because the syntax field is not serialized and
		/// Syntax throws while it is null.
		/// </summary>
		internal void AfterInit(BuildSchemaContext context)
		{
			this.syntax = context.GetSyntax(syntaxId);
		}

		internal SyntaxIdentifier GetSyntaxId()
		{
			return syntaxId;
		}

		/// <summary>
		/// True when any bit of the mask is set in the combined options, not only when all of them
		/// are.
		/// </summary>
		private bool GetOptionValue(AttributeTypeOptions mask)
		{
			return (Options & mask) != 0;
		}
	}

	#endregion
}

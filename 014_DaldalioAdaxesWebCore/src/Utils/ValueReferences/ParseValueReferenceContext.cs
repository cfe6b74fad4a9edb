using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

/// <summary>
/// Represents a parsing context for value references.  
/// </summary>
[ServiceRegistration]
public class ParseValueReferenceContext
{
	/// <summary>
	/// Filled on first alias lookup and kept for the life of this context, so alias changes made
	/// later are not seen by it.
	/// </summary>
	private IList<AttributeAlias> aliases;

	/// <summary>
	/// Gets or sets the <see cref="IDirectorySchemaOps"/> interface that provides access to directory schema information.  
	/// Required to determine attribute types and aliases.
	/// </summary>
	public required IDirectorySchemaOps Schema { get; init; }

	/// <summary>
	/// Gets or sets the <see cref="IAttributeAliasesProvider"/> instance used to resolve attribute aliases.
	/// </summary>
	public required IAttributeAliasesProvider AliasProvider { get; init; }

	/// <summary>
	/// Returns ValueReferenceType enum for specified property name or alias. 
	/// Property name or alias can be combined from attributes with different types, or expression result can consist from property names/alias only. 
	/// In that case text type will be returned.
	/// </summary>
	public ValueReferenceType GetValRefType(string propertyOrAlias, ParseValueReferenceOptionsDto options = null)
	{
		// Int32 syntax maps to Dn here.
		return GetSyntaxType(propertyOrAlias, options) switch
		{
			SyntaxType.DateTime
				or SyntaxType.Timestamp => ValueReferenceType.Date,
			SyntaxType.Int32 or SyntaxType.DN
				or SyntaxType.DNWithBinary or SyntaxType.DNWithString => ValueReferenceType.Dn,
			SyntaxType.Email or SyntaxType.CaseExactString => "username".Equals(propertyOrAlias, StringComparison.OrdinalIgnoreCase)
				? ValueReferenceType.Username
				: ValueReferenceType.Email,
			_ => ValueReferenceType.Text,
		};
	}

	private SyntaxType GetSyntaxType(string propertyOrAlias, ParseValueReferenceOptionsDto options)
	{
		if (string.IsNullOrEmpty(propertyOrAlias))
		{
			return SyntaxType.Unknown;
		}

		SyntaxType? aliasSyntax = null;
		// A name that is not an alias is looked up as a single attribute.
		var aliasesAttributes = GetAliasesAttributes(propertyOrAlias) ?? [propertyOrAlias];

		foreach (var attributeName in aliasesAttributes)
		{
			var directoryAttribute = Schema.GetAttribute(attributeName, true);
			// Attributes missing from the schema are skipped and do not count as a conflicting
			// type.
			if (directoryAttribute is null)
			{
				continue;
			}

			if (aliasSyntax is null)
			{
				aliasSyntax = directoryAttribute.Syntax.Type;
				continue;
			}

			if (aliasSyntax != directoryAttribute.Syntax.Type)
			{
				// Mixed syntaxes give Unknown, which GetValRefType reports as Text.
				aliasSyntax = SyntaxType.Unknown; // alias can consist from different attribute types
				break;
			}
		}

		// A user-defined parameter is consulted only when no schema attribute matched, so a schema
		// attribute with the same name takes precedence.
		if (aliasSyntax is not null)
		{
			return aliasSyntax.Value;
		}

		var parameter = options?.Parameters?.FirstOrDefault(x =>
			string.Equals(propertyOrAlias, x?.Name, StringComparison.OrdinalIgnoreCase));
		if (parameter is not null)
		{
			return GetSyntaxType(parameter);
		}

		return SyntaxType.Unknown;
	}

	private static SyntaxType GetSyntaxType(ParameterInfoDtoBase parameter)
	{
		return parameter.Type switch
		{
			Models.Parameters.ParameterType.Text or Models.Parameters.ParameterType.Check
				or Models.Parameters.ParameterType.List or Models.Parameters.ParameterType.CheckList
				or Models.Parameters.ParameterType.ADObject => SyntaxType.String,
			Models.Parameters.ParameterType.DateTime => SyntaxType.DateTime,
			_ => SyntaxType.Unknown,
		};
	}

	private IList<string> GetAliasesAttributes(string alias)
	{
		// Throws on null or empty; GetSyntaxType returns early before calling this for such input.
		Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(alias, nameof(alias));

		aliases ??= AliasProvider.GetAliasesAttributes();
		foreach (var definition in aliases)
		{
			// The first alias definition whose name matches, ignoring case, wins.
			if (alias.Equals(definition.Name, StringComparison.OrdinalIgnoreCase))
			{
				return definition.Attributes;
			}
		}

		return null;
	}
}

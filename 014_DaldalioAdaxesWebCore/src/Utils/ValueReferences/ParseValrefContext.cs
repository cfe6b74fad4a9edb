/*
 * Decides which kind of value reference fits a property or alias name by looking up the attribute
 * syntax behind it. GetSyntaxType expands an alias into its attributes, or treats the name as a
 * single attribute. It returns their common syntax, or Undefined if they disagree, none is found
 * or the name is empty. GetValrefType then maps groups of syntaxes to Date, Username, Email, Dn or
 * Text. Alias definitions are read from the provider on first use and kept in this instance
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences
{
    [ServiceRegistration]
    public class ParseValrefContext
    {
        /// <summary>
        /// Null until the first alias lookup, then reused for the life of this instance.
        /// </summary>
        private IList<AttributeAlias> aliases;

        public required IDirectorySchemaOps Schema { get; init; }

        public required IAttributeAliasesProvider AliasProvider { get; init; }

        public ValueReferenceType GetValrefType(string propertyOrAlias)
        {
            switch (GetSyntaxType(propertyOrAlias))
            {
                case SyntaxType.Interval:
                case SyntaxType.GeneralizedTime:
                case SyntaxType.UTCTime:
                    return ValueReferenceType.Date;
                case SyntaxType.DirectoryString:
                case SyntaxType.IA5String:
                    // Among the string syntaxes, only the literal name username, in any case, maps
                    // to Username. Every other string-syntax property maps to Email.
                    if ("username".Equals(propertyOrAlias, StringComparison.OrdinalIgnoreCase))
                        return ValueReferenceType.Username;
                    return ValueReferenceType.Email;
                case SyntaxType.DN:
                case SyntaxType.DNWithBinary:
                case SyntaxType.DNWithString:
                    return ValueReferenceType.Dn;
                // Undefined, from an empty name, no attributes found or mixed syntaxes, ends up
                // here as Text.
                default:
                    return ValueReferenceType.Text;
            }
        }

        private SyntaxType GetSyntaxType(string propertyOrAlias)
        {
            if (string.IsNullOrEmpty(propertyOrAlias))
                return SyntaxType.Undefined;

            SyntaxType? result = null;

            // An unknown alias returns null, so the name itself is looked up as a single
            // attribute.
            IList<string> attributes = GetAliasesAttributes(propertyOrAlias) ?? new List<string> { propertyOrAlias };

            foreach (var attributeName in attributes)
            {
                // throwIfNotFound is passed as true. The null check below still skips any
                // attribute that comes back null.
                var attribute = Schema.GetAttribute(attributeName, throwIfNotFound: true);

                if (attribute == null)
                    continue;

                if (result == null)
                {
                    result = attribute.Syntax.Type;
                }
                else if (result != attribute.Syntax.Type)
                {
                    result = SyntaxType.Undefined;
                    break;
                }
            }

            return result ?? SyntaxType.Undefined;
        }

        private IList<string> GetAliasesAttributes(string alias)
        {
            // An empty name would throw here. GetSyntaxType returns early for null or empty input,
            // so it never passes one in.
            ExceptionHelper.ThrowIfNullOrEmpty(alias, nameof(alias));
            if (aliases == null)
            {
                aliases = AliasProvider.GetAliasesAttributes();
            }
            foreach (AttributeAlias attributeAlias in aliases)
            {
                // The first alias whose name matches, ignoring case, wins. Later entries with the
                // same name are never reached.
                if (alias.Equals(attributeAlias.Name, StringComparison.OrdinalIgnoreCase))
                    return attributeAlias.Attributes;
            }
            return null;
        }
    }
}

/*
 * Adds helpers for schemas and schema items: an attribute's syntax, batch attribute lookups,
 * queries per directory type, applicability and option checks per directory type, and OID-prefix
 * tests. Each helper checks its receiver for null and then delegates to the schema lookups or to
 * the item's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Directory.Schema
{
    public static class DirectorySchemaExtensions
    {
        public static Syntax GetAttributeSyntax(this IDirectorySchema schema, string oidOrName)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            // A missing attribute yields Syntax.Unknown instead of an exception; with
            // DirectorySchema, a null or empty name still throws from TryGetAttributeType.
            return schema.TryGetAttributeType(oidOrName)?.Syntax ?? Syntax.Unknown;
        }

        public static IReadOnlyList<AttributeType> GetAttributeTypes(
            this IDirectorySchema schema,
            ICollection<string> names,
            bool skipMissing)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // Results follow the order of names and keep duplicates. With skipMissing, missing
            // names are dropped; otherwise GetAttributeType throws on the first missing name and
            // nothing is returned.
            var result = new List<AttributeType>(names.Count);

            foreach (var oidOrName in names)
            {
                if (skipMissing)
                {
                    var attr = schema.TryGetAttributeType(oidOrName);
                    if (attr != null)
                    {
                        result.Add(attr);
                    }
                }
                else
                {
                    result.Add(schema.GetAttributeType(oidOrName));
                }
            }

            return result;
        }

        public static IDirectorySchemaQueries GetQueries(this IServiceDirectorySchema schema, DirectoryType directory)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            // OnPremise maps to "OnPremiseAD" and every other value to "AzureAD", which the schema
            // then receives as a forest name.
            var forestName = GetPseudoForestName(directory);
            return schema.GetQueries(forestName);
        }

        public static bool IsApplicableFor(this DirectorySchemaItem item, DirectoryType directory)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // True when the item's flags share any bit with the directory value cast to
            // DirectoryTypes; for example, an item marked for both directories applies to either
            // one.
            return (item.DirectoryType & (DirectoryTypes)directory) != 0;
        }

        public static bool IsAdaxesObjectClass(this ObjectClass objectClass)
        {
            if (objectClass == null)
            {
                throw new ArgumentNullException("objectClass");
            }

            // Ordinal prefix test on the OID; attributes are tested below against a different
            // fixed prefix.
            return objectClass.Oid.StartsWith("1.3.6.1.4.1.15741.2.2", StringComparison.Ordinal);
        }

        public static bool IsAdaxesAttribute(this AttributeType attributeType)
        {
            if (attributeType == null)
            {
                throw new ArgumentNullException("attributeType");
            }

            return attributeType.Oid.StartsWith(
                "1.3.6.1.4.1.15741.2.1", StringComparison.Ordinal);
        }

        public static AttributeTypeOptions GetOptionsFor(
            this AttributeType attributeType, DirectoryType directoryType)
        {
            Utils.ExceptionHelper.ThrowIfNull(attributeType, "attributeType");

            // Every value other than AzureAD gets the on-premises options.
            return directoryType == DirectoryType.AzureAD
                ? attributeType.OptionsAzureAD
                : attributeType.OptionsOnPremise;
        }

        public static AttributeTypeOptions GetOptionsFor(
            this AttributeType attributeType, DirectoryTypes directoryType)
        {
            Utils.ExceptionHelper.ThrowIfNull(attributeType, "attributeType");

            // None returns the general Options. Otherwise the options of each selected directory
            // are ORed together, so both flags give the union, and flags that name neither
            // directory give None.
            if (directoryType == DirectoryTypes.None)
            {
                return attributeType.Options;
            }

            AttributeTypeOptions result = AttributeTypeOptions.None;

            if ((directoryType & DirectoryTypes.AzureAD) != 0)
            {
                result |= attributeType.OptionsAzureAD;
            }

            if ((directoryType & DirectoryTypes.OnPremise) != 0)
            {
                result |= attributeType.OptionsOnPremise;
            }

            return result;
        }

        private static string GetPseudoForestName(DirectoryType directory)
        {
            return directory == DirectoryType.OnPremise
                ? "OnPremiseAD"
                : "AzureAD";
        }
    }
}

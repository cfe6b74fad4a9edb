/*
 * Tracks a set of allowed object types and a set of allowed property names, each compared
 * case-insensitively, and answers lookups against them. Callers fill the sets through the Add
 * methods, and lookups and array copies read them back. CalculateStateHash folds both sets and a
 * version constant into one number, so the result changes when the allowed schema changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;


namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors
{
    public class SchemaConfigurationRestrictor : ISchemaConfigurationRestrictor
    {
        private const int version = 1;

        /// <summary>
        /// The result does not depend on HashSet enumeration order, because XOR is commutative; for
        /// example, {a, b} and {b, a} give the same value. Each item's FNV hash is multiplied by
        /// 397 before being folded in.
        /// </summary>
        public long CalculateStateHash()
        {
            // The version constant seeds the hash, so changing it changes every computed state
            // hash, even for identical sets.
            long hash = version;
            foreach (string item in allowedObjectTypes)
            {
                hash ^= (Fnv64.GetHash(item) * 397L);
            }
            foreach (string item in allowedProperties)
            {
                hash ^= (Fnv64.GetHash(item) * 397L);
            }

            return hash;
        }

        public string[] GetAllowedObjectTypes()
        {
            return allowedObjectTypes.ToArray();
        }

        public string[] GetAllowedProperties()
        {
            return allowedProperties.ToArray();
        }

        public bool IsPropertyAllowed(string propertyName)
        {
            // Validation runs before the lookup. Matching ignores case through the set's comparer,
            // so "Mail" and "mail" both count as allowed.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            return allowedProperties.Contains(propertyName);
        }

        public void AddAllowedObjectType(string objectType)
        {
            allowedObjectTypes.Add(objectType);
        }

        public void AddAllowedProperty(string propertyName)
        {
            allowedProperties.Add(propertyName);
        }

        public void AddAllowedProperties(ICollection<string> propertyNames)
        {
            // A null collection is treated as empty. Null or empty names are skipped, and names
            // already present in any casing are absorbed by the set.
            foreach (string propertyName in propertyNames ?? Enumerable.Empty<string>())
            {
                if (string.IsNullOrEmpty(propertyName))
                {
                    continue;
                }

                allowedProperties.Add(propertyName);
            }
        }

        private readonly HashSet<string> allowedObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> allowedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }
}

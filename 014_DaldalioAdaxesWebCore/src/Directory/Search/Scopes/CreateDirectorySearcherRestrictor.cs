using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System;
    using System.Collections.Generic;

    using Adaxes.Directory.Criteria;

    using Utils;

    /// <summary>
    /// Represents a restrictor of searching for the search scope and criteria. It is useful for search for external subjects.
    /// </summary>
    public abstract class CreateDirectorySearcherRestrictor : ICreateDirectorySearcherRestrictor
    {
        /// <inheritdoc/>
        public abstract Criteria EnsureCriteriaSafe(Criteria criteria);

        /// <summary>
        /// Returns the criteria with all object types readable on the UBCP-defined list.
        /// </summary>
        /// <param name="criteria">The criteria to ensure to be safe.</param>
        /// <param name="readableObjectTypesProvider">A provider of the readable object types.</param>
        /// <returns>
        /// <paramref name="criteria"/> if it contains only readable object types or if 'allTypes' is not speciifed;
        /// otherwise a criteria that applys appplication-safe criteria also to subject types ('allTypes').
        /// </returns>
        protected static Criteria EnsureCriteriaSafe(
            Criteria criteria,
            Func<IEnumerable<string>> readableObjectTypesProvider)
        {
            // Both arguments are required; null throws before any type is looked at.
            ExceptionHelper.ThrowIfNull(criteria, nameof(criteria));
            ExceptionHelper.ThrowIfNull(readableObjectTypesProvider, nameof(readableObjectTypesProvider));

            var objectTypes = criteria.ObjectTypes;

            // if policies allows all filtering all directory object types (like "FindAll")
            // or no objectTypes specified - everything allows
            if (objectTypes.Length == 0)
            {
                // add restrictions to object types
                var sameCriteria = new Criteria();
                sameCriteria.AddTypes(readableObjectTypesProvider());

                return sameCriteria;
            }

            // Type names are compared ignoring case, so "User" matches "user".
            var allowedTypes = new HashSet<string>(readableObjectTypesProvider(), StringComparer.OrdinalIgnoreCase);

            var newCriteria = new Criteria();

            // check each substitute
            foreach (var dirType in objectTypes)
            {
                // if type is all types marker
                if (Criteria.IsAllTypesName(dirType))
                {
                    // add limiters
                    var updatedCriteria = new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                                {
                                    new SimpleCriteriaItem
                                    {
                                        Property = "adm-SearchAttrObjectType", //previously 'objectClass' property was used but this didn't address OUs
                                        Operator = "eq",
                                        ValueLogicalOperator = LogicalOperator.Or,
                                    }
                                    .AddValues(allowedTypes),
                                    criteria["*"],
                                },
                    };

                    newCriteria.AddType("*", updatedCriteria);
                }
                else if (allowedTypes.Contains(dirType))
                {
                    newCriteria.AddType(dirType, criteria[dirType]);
                }
            }

            return newCriteria;
        }
    }
}

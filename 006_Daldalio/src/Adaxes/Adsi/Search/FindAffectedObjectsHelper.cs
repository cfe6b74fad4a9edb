/*
 * Builds the search parameters that find the objects covered by an object's activity scope. The
 * scope items are read from one object and the allowed object types from another; the
 * single-object overload uses one object for both roles. The scope turns into a search result
 * source factory, the type filter is attached to that factory as extra criteria, and the search is
 * rooted at the scope holder's path.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal static class FindAffectedObjectsHelper
    {
        public static SearchParameters GetFindAffectedObjectsSearchParameters(IAdmObject admObject, bool treatArtificialMbxAsUser)
        {
            return GetFindAffectedObjectsSearchParameters(admObject, admObject, treatArtificialMbxAsUser);
        }
        
        public static SearchParameters GetFindAffectedObjectsSearchParameters(IAdmObject activityScopeHolder, IAdmObject objectTypeInfoHolder, bool treatArtificialMbxAsUser)
        {
            var searchParameters = new SearchParameters();

            // Reads the items without throwing when the attribute is absent, which is why the null
            // case is handled next.
            var activityScopeItems = AdsiHelper.GetAttributeValues<string>(activityScopeHolder, "adm-ActivityScopeItems", false);
            if (activityScopeItems == null)
            {
                // This is the actual behavior of ActivityScopeIterator.
                activityScopeItems = Array.Empty<string>();
            }

            var activityScope = new ActivityScope.ActivityScope(activityScopeItems);
            
            searchParameters.SearchResultSourceFactory = activityScope.CreateMembersSearchResultSourceFactory();
            // Must follow the assignment above, since it sets a property on the factory just
            // created.
            searchParameters.SearchResultSourceFactory.ExtraCriteria = CreateObjectTypesCriteria(objectTypeInfoHolder, treatArtificialMbxAsUser);

            // The base path is the scope holder's own path, even when the types come from another
            // object.
            searchParameters.BaseObjectPath = activityScopeHolder.ObjectInfo.Path;
            searchParameters.PageSize = 500;

            return searchParameters;
        }

        private static Criteria CreateObjectTypesCriteria(IAdmObject admObject, bool treatArtificialMbxAsUser)
        {
            string objectType = AdsiHelper.GetAttributeValue<string>(admObject, "adm-ObjectType", string.Empty, false);
            string additionalObjectType = AdsiHelper.GetAttributeValue<string>(admObject, "adm-AdditionalObjectType", string.Empty, false);

            // The type name is compared case-insensitively, so "User" and "USER" also take this
            // branch.
            if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "user"))
            {
                // User

                Criteria criteria = new Criteria();
                criteria.AddType("user");

                if (treatArtificialMbxAsUser)
                {
                    criteria.AddTypes(ObjectClassNames.ArtificialMailboxTypes);
                }

                // Unless the additional type is inetOrgPerson, the user type gets an extra
                // condition that adm-SearchAttrObjectType is not inetOrgPerson. Any other
                // additional type is then added as a separate type. When the additional type is
                // inetOrgPerson, neither step runs.
                if (!StringComparer.OrdinalIgnoreCase.Equals(additionalObjectType, "inetOrgPerson"))
                {
                    criteria["user"].Add(new SimpleCriteriaItem
                    {
                        Property = "adm-SearchAttrObjectType",
                        Operator = "ne",
                        Values = { "inetOrgPerson" }
                    });

                    if (!string.IsNullOrEmpty(additionalObjectType))
                    {
                        criteria.AddType(additionalObjectType);
                    }
                }

                return criteria;
            }

            // Not a user: each non-empty type name is collected, so an empty objectType with
            // "contact" as the additional type gives just ["contact"].
            List<string> objectTypes = new List<string>(2);
            if (!string.IsNullOrEmpty(objectType))
            {
                objectTypes.Add(objectType);
            }

            if (!string.IsNullOrEmpty(additionalObjectType))
            {
                objectTypes.Add(additionalObjectType);
            }

            if (objectTypes.Count != 0)
            {
                return new Criteria().AddTypes(objectTypes);
            }

            // Reached only when both attributes are empty or missing.
            return Criteria.CreateVoid();
        }
    }
}

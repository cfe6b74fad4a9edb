/*
 * Computes the values of adm-ReportGenerationEffectiveRoles: the DNs of enabled roles that grant
 * report generation for the target's report categories and have an assignment whose scope covers
 * the ReportCategories container for the calling user. FetchPropertyValues collects the category
 * GUIDs and filters the cached roles through HasAppropriatePermission and the scope test.
 * ConvertToRoleDNs then turns the surviving GUIDs into DNs with one search. Null, not an empty
 * array, stands for "no value" in every early exit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Property handler for 'adm-ReportGenerationEffectiveRoles' property.
    /// </summary>
    internal class ReportGenerationEffectiveRolesPropertyHandler : SingleCustomPropertyHandler
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ReportGenerationEffectiveRolesPropertyHandler()
            : base("adm-ReportGenerationEffectiveRoles", true, ADSTYPEENUM.ADSTYPE_DN_STRING)
        {
        }

        #region Overrides of SinglePropertyHandler

        /// <summary>
        /// Fetches the values of the single property.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The value for the property.</returns>
        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Unbound targets and targets without a client context are not evaluated and yield no
            // value.
            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return null;
            }

            ClientContext clientContext = context.TargetObject.ObjectInfo.ClientContext;
            if (clientContext == null)
            {
                return null;
            }

            // When the target exposes no category IDs the set is empty, and roles can then match
            // only through permissions whose inherited object type is empty.
            HashSet<Guid> categoryIDs = GetReportCategoriesIDs(context.TargetObject);

            // Scope is tested against the ReportCategories container, not the target object, so a
            // role counts when one of its assignments covers that container.
            var reportCategoriesObj = AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ReportCategories"), null, false, null);

            ReadOnlyCollection<Role> allRoles = RolesCache.Instance.Roles;
            var effectiveRoles = new List<Guid>();
            foreach (Role role in allRoles)
            {
                if (role.Disabled || !HasAppropriatePermission(role, categoryIDs))
                {
                    continue;
                }

                bool inScope = false;
                foreach (RoleAssignment ass in role.Assignments)
                {
                    // When the token yields a user, value references in the scope are resolved
                    // against that user first; otherwise the scope is tested as stored.
                    var user = clientContext.AccessToken.GetUser();
                    ActivityScope scope = ass.Scope;
                    if (user != null)
                    {
                        scope = scope.ResolveValueReferences(user);
                    }
                    // One matching assignment is enough, so the loop stops at the first one.
                    if (scope.IsInScope((IAdmTop)reportCategoriesObj))
                    {
                        inScope = true;
                        break;
                    }
                }

                if (inScope)
                {
                    effectiveRoles.Add(role.ObjectGuid);
                }
            }

            if (effectiveRoles.Count == 0)
            {
                return null;
            }

            object[] roles = ConvertToRoleDNs(effectiveRoles);

            return roles;
        }

        #endregion

        private static HashSet<Guid> GetReportCategoriesIDs(IAdmObject admObj)
        {
            var ids = new HashSet<Guid>();

            string[] categoryIDValues = null;

            var categoryIDs = admObj as IAdmReportCategoryQueries;
            if (categoryIDs != null)
            {
                categoryIDValues = categoryIDs.CategoryIDs;
            }
            else
            {
                var admReportOverview = admObj as IAdmReportOverview;
                if (admReportOverview != null)
                {
                    categoryIDValues = admReportOverview.CategoryIDs;
                }
            }

            if (categoryIDValues == null)
            {
                return ids;
            }

            foreach (string id in categoryIDValues)
            {
                // Each ID string must parse as a GUID, or the Guid constructor throws
                // FormatException; duplicates collapse in the set.
                ids.Add(new Guid(id));
            }

            return ids;
        }

        private static bool HasAppropriatePermission(Role role, HashSet<Guid> categoryIDs)
        {
            foreach (RolePermission permission in role.Permissions)
            {
                if (((int)permission.AccessMask & (int)ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS) == 0)
                {
                    continue;
                }

                // A permission matches when it covers all extended rights or GenerateReport
                // specifically, and applies to every object type or to one of the target's
                // categories. The first match returns true.
                if (permission.ObjectType == Guid.Empty ||
                    permission.ObjectType == ExtendedRights.GenerateReport)
                {
                    if (permission.InheritedObjectType == Guid.Empty || categoryIDs.Contains(permission.InheritedObjectType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static object[] ConvertToRoleDNs(
            IReadOnlyList<Guid> effectiveRoles)
        {
            var accessControlRolesDN = BackendInfo.GetContainerPath("AccessControlRoles");
            
            AdmSearchResult[] results;
            
            // Only DNs are needed, so no properties are loaded; the criteria are built from the
            // role GUIDs and searched inside the AccessControlRoles container.
            using (IAdmSearchResultIterator it = DirectorySearcherBuilder.Default(accessControlRolesDN)
                .DoNotLoadProperties()
                .Criteria(Daldalio.Adaxes.Directory.Criteria.Criteria.Create(effectiveRoles, "*"))
                .Build().ExecuteSearch())
            {
                results = it.FetchAll();
            }

            // Roles the search does not find are dropped, and if none are found the property has
            // no value.
            if (results.Length == 0)
            {
                return null;
            }
            
            object[] roles = AdsiHelper.ExtractSearchResultDNs(results);
            return roles;
        }
    }
}

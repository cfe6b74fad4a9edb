/*
 * Supplies the values of a DN-string custom property for a directory object by querying the role
 * assignments linked to it and returning the distinguished names of the search results.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.AccessControl;

    public class AdmAssignedRoleAssignmentsPropertyHandler : SingleCustomPropertyHandler
    {
        public AdmAssignedRoleAssignmentsPropertyHandler()
            : base(SchemaPropertyNames.Adm_AssignedRoleAssignments,
            true, ADSTYPEENUM.ADSTYPE_DN_STRING) { }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // For an object not bound to the directory no search is made and null is returned.
            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return null;
            }

            // In an LDAP attribute list "1.1" asks for no attributes, since only the DN of each
            // result is extracted below.
            AdmSearchResult[] roleAssignmentSrs = AccessControlQueries.GetAssignedRoleAssignments(
                context.TargetObject, new string[] { "1.1" });

            return AdsiHelper.ExtractSearchResultDNs(roleAssignmentSrs);
        }
    }
}

using System;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.Utils;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	/// <summary>
	/// Exposes, as DN strings, the role assignments that are assigned to the object.
	/// </summary>
	public class AdmAssignedRoleAssignmentsPropertyHandler : SingleCustomPropertyHandler
	{
		public AdmAssignedRoleAssignmentsPropertyHandler()
			: base(
				  "adm-AssignedRoleAssignments",
				  true,
				  Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING
			)
		{
		}

		protected override object[] FetchPropertyValues(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// An unbound object has no directory identity to query, so no values are returned.
			if (!context.TargetObject.ObjectInfo.Bound)
			{
				return null;
			}

			// We should return DNs, so we won't load any properties of assignments
			string[] assignmentRequestedProperties = new string[] { "1.1" };

			// Get all assigned role assignments
			var assignments = AccessControlQueries.GetAssignedRoleAssignments(
				context.TargetObject, assignmentRequestedProperties
			);

			// Extract the DNs of the assignments
			return AdsiHelper.ExtractSearchResultDNs(assignments);
		}
	}
}

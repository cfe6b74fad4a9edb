/*
 * Writes the custom-attributes property to the directory. If any modification updates or appends
 * values, the target object first gets the adm-CustomAttributes class attached. All modifications
 * are then sent in one call, and the method reports success.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;
using BackendInfo = Daldalio.Adaxes.Backend.BackendInfo;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	internal sealed class AdaxesCustomAttributesPropertyHandler : CustomAttributesPropertyHandler
	{
		public AdaxesCustomAttributesPropertyHandler()
			: base(LdapAttributes.AdaxesCustomAttributes)
		{
		}

		protected override bool TryWriteBackendProperties(
			WritePropertiesContext context, IReadOnlyCollection<PropertyModification> modifications)
		{
			// Other operation codes, such as clear or delete, do not attach the class.
			bool isAttachingRequired = modifications.Any(
				modification => modification.ControlCode is ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
					or ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND
			);

			if (isAttachingRequired)
			{
				AdsiHelper.EnsureObjectClassAttached(context.TargetObject, "adm-CustomAttributes");
			}

			context.TargetObject.ModifyObjectInDirectory(modifications);

			return true;
		}
	}
}

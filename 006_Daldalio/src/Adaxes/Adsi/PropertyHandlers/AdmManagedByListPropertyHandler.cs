/*
 * Serves adm-ManagedByList. Reads ride on the target object's own search: the property is added to
 * its request when named or when all user properties are asked for. Writes go through the
 * directory connector's managed-by operations instead of a plain modify.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using System.Collections.Generic;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	/// <summary>
	/// Handles following properties:
	/// - adm-ManagedByList
	/// </summary>
	internal class AdmManagedByListPropertyHandler : SingleCustomPropertyHandler
		{
		public AdmManagedByListPropertyHandler()
			: base(
				  "adm-ManagedByList", 
				  false, 
				  Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING
			  )
		{
		}

		public override IEnumerable<string> GetPropertyNames()
		{
			//At the moment we cannot request this property with other ones, so we will request it separately.
			return null;
		}

		protected override bool IsPropertyRequested(ReadPropertiesContext context)
		{
			// Also counts as requested whenever every user property is requested, not only when
			// named.
			return base.IsPropertyRequested(context) || context.AllUserPropertiesAreRequested;
		}

		protected override void OnPropertyRequesting(ReadPropertiesContext context)
		{
			context.TargetObjectRequestedProperties.Add(
				"adm-ManagedByList",
				"adm-ManagedByList"
			);
		}

		protected override object[] FetchPropertyValues(ReadPropertiesContext context)
		{
			var values = context.TargetObjectSearchResult.GetValues<object>("adm-ManagedByList");
			// A missing or empty value array becomes null, so no value is reported rather than an
			// empty list.
			if (values == null || values.Length == 0)
			{
				return null;
			}

			return values;
		}

		protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
		{
			var connector = context.TargetObject.GetDirectoryConnector();

			connector.ManagedByOperations.SetManagedByList(
				context.TargetObject.ObjectInfo.Path,
				propertyModification,
				context.TargetObject.CreateConnectorOperationContext()
			);
		}
	}
}

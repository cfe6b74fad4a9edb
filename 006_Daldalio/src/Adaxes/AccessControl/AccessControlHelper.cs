/*
 * Static helpers answer permission questions from precomputed ObjectAccessInfo: whether an object
 * can be renamed, created under a parent, deleted as a leaf, or have a property written. Property
 * names resolve to GUIDs through the directory schema, with Exchange property sets as the
 * fallback. A permission with no value counts as not granted.
 */
using System;
using ACE = System.Security.AccessControl.AccessControlType;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
	internal static class AccessControlHelper
	{
		/// <summary>
		/// Renaming needs only a write grant on the schema 'name' attribute.
		/// </summary>
		public static bool CanNamePropertiesBeChanged(ObjectAccessInfo targetObjectAccessInfo, Adsi.IAdmObject targetObject)
		{
			// check 'name' property attribute (required for renaming)
			var schema = ServiceDirectorySchemaProvider.Schema;
			if (!targetObjectAccessInfo.WritePropertiesInfo.IsObjectRightGranted(
				schema.GetAttributeType("name").Guid))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Looks up the object's schema class GUID and asks whether the parent grants creating
		/// children of that class.
		/// </summary>
		public static bool CanObjectBeCreated(ObjectAccessInfo parentAccessInfo, Adsi.IAdmObject targetObject)
		{
			var objClassGuid = AdsiHelper.GetObjectSchemaGuid(targetObject);
			return parentAccessInfo.CreateChildrenInfo.IsObjectRightGranted(objClassGuid);
		}

		/// <summary>
		/// Precedence, first match wins: an explicit deny on the object itself, then the parent's
		/// class-specific delete-children entry, then the parent's general delete-children entry,
		/// then the object's own allow, and otherwise false. For example, an object allow with a
		/// parent class entry of deny gives false, and an unset object with a parent general allow
		/// gives true. Either access info may be null.
		/// </summary>
		public static bool CanObjectBeDeletedAsLeaf(
			ObjectAccessInfo parentAccessInfo,
			ObjectAccessInfo targetObjectAccessInfo,
			Adsi.IAdmObject targetObject)
		{
			if (targetObjectAccessInfo != null)
			{
				if (targetObjectAccessInfo.DeleteObject.HasValue)
				{
					if (targetObjectAccessInfo.DeleteObject.Value == Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY)
					{
						return false;
					}
				}
			}

			var objSchemaClass = AdsiHelper.GetObjectSchemaGuid(targetObject);
			if(parentAccessInfo != null &&
				parentAccessInfo.DeleteChildrenInfo.SpecificPermissionTypes.ContainsKey(objSchemaClass))
			{
				return parentAccessInfo.DeleteChildrenInfo.SpecificPermissionTypes[objSchemaClass] == 
					Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
			}

			if (parentAccessInfo != null)
			{
				if (parentAccessInfo.DeleteChildrenInfo.GeneralPermissionType.HasValue)
				{
					return parentAccessInfo.DeleteChildrenInfo.GeneralPermissionType.Value == Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
				}
			}

			if (targetObjectAccessInfo != null)
			{
				if (targetObjectAccessInfo.DeleteObject.HasValue)
				{
					return targetObjectAccessInfo.DeleteObject.Value == Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
				}
			}

			// When no permission is set anywhere, the deletion is refused.
			return false;
		}

		/// <summary>
		/// Null means no permission was set and counts as not granted; only Allow returns true.
		/// </summary>
		public static bool IsRightGranted(Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM? permission)
		{
			if (!permission.HasValue)
			{
				return false;
			}

			return permission.Value == Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
		}

		public static bool CanPropertyBeWritten(string propertyName, ObjectAccessInfo objAccessInfo)
		{
			Guid propertyGuid;
			// A name unknown to both the schema and the Exchange property sets is judged by the
			// general write-properties permission instead of a per-property one.
			if (!TryGetPropertyGuid(propertyName, out propertyGuid))
			{
				// should not found any matching attributes
				// because it should be "service properties"
				// and permissions on them not checked
				return IsRightGranted(objAccessInfo.WritePropertiesInfo.GeneralPermissionType);
			}

			return objAccessInfo.WritePropertiesInfo.IsObjectRightGranted(propertyGuid);
		}

		/// <summary>
		/// The schema is checked first, so a name found in both sources resolves to the schema
		/// attribute GUID. When false is returned, propertyGuid holds the default GUID.
		/// </summary>
		public static bool TryGetPropertyGuid(string propertyName, out Guid propertyGuid)
		{
			var attrType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(propertyName);
			if (attrType != null)
			{
				propertyGuid = attrType.Guid;
				return true;
			}

			return ExchangePropertySets.AllProperties.TryGetValue(propertyName, out propertyGuid);
		}
		
	}
}

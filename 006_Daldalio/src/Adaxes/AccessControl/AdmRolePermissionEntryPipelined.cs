/*
 * Exposes a role permission entry's access mask, permission type and object type GUIDs as typed
 * properties over the pipelined container's Get and Put by attribute name. Enums are stored as
 * integers, and the GUID attributes are read back as byte arrays and returned as braced GUID
 * strings.
 */
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.AccessControl {
	[ComVisible(true)]
	public class AdmRolePermissionEntryPipelined
		: Adsi.AdmContainerPipelined, IAdmRolePermissionEntry {

		public AdmRolePermissionEntryPipelined(AdmRolePermissionEntry nonPipelinedObject)
			: base(nonPipelinedObject) { }


		public ADS_RIGHTS_ENUM AccessMask {
			get {
				return (ADS_RIGHTS_ENUM)Get("adm-AccessMask");
			}

			set {
				Put("adm-AccessMask", (int)value);
			}
		}
		public ADM_PERMISSION_TYPE_ENUM AccessType {

			get {
				return (ADM_PERMISSION_TYPE_ENUM)Get("adm-AccessType");
			}

			set {
				Put("adm-AccessType", (int)value);
			}
		}

		public string ObjectType {
			get {
				// The attribute is expected to hold a 16-byte array; format "B" yields the braced
				// form such as {00000000-0000-0000-0000-000000000000}.
				Guid objectTypeGuid = new Guid((byte[])Get("adm-ObjectTypeGuid"));

				return objectTypeGuid.ToString("B");
			}

			set {
				AdmRolePermissionEntryHelper.PutStringAsGuid(this, "adm-ObjectTypeGuid", value);
			}
		}

		public string InheritedObjectType {
			get {
				Guid objectTypeGuid = new Guid((byte[])Get("adm-InheritedObjectTypeGuid"));

				return objectTypeGuid.ToString("B");
			}

			set {
				AdmRolePermissionEntryHelper.PutStringAsGuid(this, "adm-InheritedObjectTypeGuid", value);
			}
		}
	}
}

using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;

namespace Daldalio.Adaxes.AccessControl {
	/// <summary>
	/// A permission entry of a security role (an adm-RolePermission object): the access mask and
	/// type, and the object types it applies to, each kept in its own attribute.
	/// </summary>
	[ComVisible(true)]
	[DirectoryObjectType("adm-RolePermission")]
	public class AdmRolePermissionEntry : AdmContainer, IAdmRolePermissionEntry {

		private static readonly AdmObjectTypeInfo objectTypeInfo
			= new AdmObjectTypeInfo(typeof(AdmRolePermissionEntryPipelined), typeof(IAdmRolePermissionEntry));

		/// <summary> Initializes a new instance of the AdmRolePermissionEntry class (non-pipelined constructor) </summary>
		public AdmRolePermissionEntry() : base() {
		}

		/// <summary> Initializes a new instance of the AdmRolePermissionEntry class (non-pipelined constructor) </summary>
		public AdmRolePermissionEntry(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry) {
		}

		/// <summary>
		/// Gets an AdmObjectTypeInfo object containing the information about the corresponding
		/// pipelined and object IAdm* interface types.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo {
			get { return objectTypeInfo; }
		}

		#region IAdmRolePermissionEntry Members

		public ADS_RIGHTS_ENUM AccessMask {
			get { return (ADS_RIGHTS_ENUM)Get("adm-AccessMask"); }
			set { Put("adm-AccessMask", (int)value); }
		}

		public ADM_PERMISSION_TYPE_ENUM AccessType {
			get { return (ADM_PERMISSION_TYPE_ENUM)Get("adm-AccessType"); }
			set { Put("adm-AccessType", (int)value); }
		}

		public string ObjectType {
			get { return new Guid((byte[])Get("adm-ObjectTypeGuid")).ToString("B"); }
			set { AdmRolePermissionEntryHelper.PutStringAsGuid(this, "adm-ObjectTypeGuid", value); }
		}

		public string InheritedObjectType {
			get { return new Guid((byte[])Get("adm-InheritedObjectTypeGuid")).ToString("B"); }
			set { AdmRolePermissionEntryHelper.PutStringAsGuid(this, "adm-InheritedObjectTypeGuid", value); }
		}

		#endregion
	}
}

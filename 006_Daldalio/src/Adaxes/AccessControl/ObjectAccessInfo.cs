/*
 * Records one trustee's permission state for one securable object. Rights are kept in two forms.
 * Grouped rights, such as property reads and writes, extended rights, child creation and deletion,
 * and move-to and restore-to, are ObjectAccessRightInfo sets created on first access. Flat rights
 * are nullable permission values, where null means no decision was made. Shown callers read null
 * the same way as Deny: CheckSecurityDescriptor strips data in both cases.
 * GenerateReportActionChecker checks ExtendedRightsInfo for a GenerateReport deny before it looks
 * for a grant.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Represents access information for <see cref="SecurableObject"/> secured object.
	/// Each right specified by <see cref="ADS_RIGHTS_ENUM" /> that is applicable to the object
	/// can have its access status: allowed, denied or unspecified.
	/// You can get the object access information via <see cref="ObjectAccessInfoFetcher"/> class.
	/// </summary>
	internal class ObjectAccessInfo
	{
		#region Constructor

		/// <summary>
		/// Every right starts unspecified: the group sets are null until first read, and the flat
		/// values are null.
		/// </summary>
		public ObjectAccessInfo(SecurableObject securableObject)
		{
			this.securableObject = securableObject;
		}
		#endregion

		#region Permission groups

		public SecurableObject SecurableObject
		{
			get { return this.securableObject; }
		}

		/// <summary>
		/// Each group getter creates its set on first access, so callers never get null, and
		/// reading a group allocates an empty set even if nothing fills it.
		/// </summary>
		public ObjectAccessRightInfo ReadPropertiesInfo
		{
			get
			{
				if (this.readPropertiesInfo == null)
				{
					this.readPropertiesInfo = new ObjectAccessRightInfo();
				}
				return this.readPropertiesInfo;
			}
		}

		public ObjectAccessRightInfo WritePropertiesInfo
		{
			get
			{
				if (this.writePropertiesInfo == null)
				{
					this.writePropertiesInfo = new ObjectAccessRightInfo();
				}
				return this.writePropertiesInfo;
			}
		}

		/// <summary>
		/// This is the group that report-category and extended-right checks query with
		/// IsObjectRightDenied and IsObjectRightGranted.
		/// </summary>
		public ObjectAccessRightInfo ExtendedRightsInfo
		{
			get
			{
				if (this.extendedRightsInfo == null)
				{
					this.extendedRightsInfo = new ObjectAccessRightInfo();
				}
				return this.extendedRightsInfo;
			}
		}

		public ObjectAccessRightInfo CreateChildrenInfo
		{
			get
			{
				if (this.createChildrenInfo == null)
				{
					this.createChildrenInfo = new ObjectAccessRightInfo();
				}
				return this.createChildrenInfo;
			}
		}

		public ObjectAccessRightInfo DeleteChildrenInfo
		{
			get
			{
				if (this.deleteChildrenInfo == null)
				{
					this.deleteChildrenInfo = new ObjectAccessRightInfo();
				}
				return this.deleteChildrenInfo;
			}
		}

		public ObjectAccessRightInfo MoveToInfo
		{
			get
			{
				if (this.moveToInfo == null)
				{
					this.moveToInfo = new ObjectAccessRightInfo();
				}
				return this.moveToInfo;
			}
		}

		public ObjectAccessRightInfo RestoreToInfo
		{
			get
			{
				if (this.restoreToInfo == null)
				{
					this.restoreToInfo = new ObjectAccessRightInfo();
				}
				return this.restoreToInfo;
			}
		}
		#endregion

		#region Flat special access rights

		/// <summary>
		/// When this is null or Deny, the security descriptor returned to the client has its owner,
		/// group and DACL cleared, along with the matching control flags.
		/// </summary>
		public ADM_PERMISSION_TYPE_ENUM? ReadControl
		{
			get { return this.readControl; }
			set { this.readControl = value; }
		}

		/// <summary>
		/// When this is null or Deny, the SACL and the SE_SACL_PRESENT flag are removed from
		/// returned security descriptors.
		/// </summary>
		public ADM_PERMISSION_TYPE_ENUM? AccessSacl
		{
			get { return this.accessSacl; }
			set { this.accessSacl = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? ListChildren
		{
			get { return this.listChildren; }
			set { this.listChildren = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? ListSelf
		{
			get { return this.listSelf; }
			set { this.listSelf = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? WriteDalc
		{
			get { return this.writeDalc; }
			set { this.writeDalc = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? WriteOwner
		{
			get { return this.writeOwner; }
			set { this.writeOwner = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? DeleteTree
		{
			get { return this.deleteTree; }
			set { this.deleteTree = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? DeleteObject
		{
			get { return this.deleteObject; }
			set { this.deleteObject = value; }
		}

		public ADM_PERMISSION_TYPE_ENUM? Move
		{
			get { return this.move; }
			set { this.move = value; }
		}
		#endregion

		#region Fields

		/// <summary>
		/// This is the object these rights describe. The field is readonly, and the constructor
		/// stores it without checking it.
		/// </summary>
		private readonly SecurableObject securableObject;

		private ObjectAccessRightInfo readPropertiesInfo;

		private ObjectAccessRightInfo writePropertiesInfo;

		private ObjectAccessRightInfo extendedRightsInfo;

		private ObjectAccessRightInfo createChildrenInfo;

		private ObjectAccessRightInfo deleteChildrenInfo;

		private ObjectAccessRightInfo moveToInfo;

		private ObjectAccessRightInfo restoreToInfo;

		/// <summary>
		/// The flat fields use a nullable type so that "unspecified" (null) stays distinct from an
		/// explicit Allow or Deny.
		/// </summary>
		private ADM_PERMISSION_TYPE_ENUM? readControl;

		private ADM_PERMISSION_TYPE_ENUM? accessSacl;

		private ADM_PERMISSION_TYPE_ENUM? listChildren;

		private ADM_PERMISSION_TYPE_ENUM? listSelf;

		private ADM_PERMISSION_TYPE_ENUM? writeDalc;

		private ADM_PERMISSION_TYPE_ENUM? writeOwner;

		private ADM_PERMISSION_TYPE_ENUM? deleteTree;

		private ADM_PERMISSION_TYPE_ENUM? deleteObject;

		private ADM_PERMISSION_TYPE_ENUM? move;
		#endregion
	}
}

/*
 * Answers permission questions for one access token over a given set of object types by running a
 * dedicated visitor over every role in RolesCache.Instance.Roles, one visitor kind per operation
 * (move, rename, create, delete, restore, property write, extended rights, Exchange operations,
 * group membership). Each answer is computed on first request and kept in its own field for the
 * life of the instance, so later calls reuse it and do not see role changes made after that first
 * computation. Per-type results are AllowedObjectTypesInfo objects, turned into schema class names
 * by GetAllowedForAsTypeNames, where null means every type is allowed.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl {
	[ComVisible(true)]
	public class AdmRoleBasedAggregateAllowedOperationsInfo : AdmAggregateAllowedOperationsInfo {

		/// <summary>
		/// The token is stored for every later visitor, so a null token is rejected here instead of
		/// failing on first use; objectTypes goes to the base and comes back through ObjectTypes.
		/// </summary>
		public AdmRoleBasedAggregateAllowedOperationsInfo(AccessToken accessToken, string[] objectTypes)
			: base(objectTypes) {

			if (accessToken == null) {
				throw new ArgumentNullException("accessToken");
			}
			this.accessToken = accessToken;
		}

		public override bool CanAnyObjectBeMoved() {

			return MoveInfo.AllowedForAtLeastOne;
		}

		public override bool CanAnyObjectBeRenamed() {

			return RenameInfo.AllowedForAtLeastOne;
		}

		public override bool CanAnyObjectBeCreated() {

			return CreateInfo.AllowedForAtLeastOne;
		}

		/// <summary>
		/// A null property name asks whether any property at all may be written, for example null
		/// returns true when write is granted on at least one property of the object types.
		/// </summary>
		public override bool CanPropertyBeModified(string propertyNameArg) {

			if (propertyNameArg == null) {
				return PropertiesAllowedToModifyInfo.IsAnyPropertyAllowed();
			}

			return PropertiesAllowedToModifyInfo.IsPropertyAllowed(propertyNameArg);
		}

		public override bool CanAnyObjectBeDeleted() {

			return DeleteInfo.AllowedForAtLeastOne;
		}

		/// <summary>
		/// The visitor runs once and its set is stored; every later call returns that same set
		/// instance, not a copy.
		/// </summary>
		protected override ICollection<Guid> GetGrantedExtendedRightsCore() {

			if (grantedExtendedRights == null) {

				CollectExtendedRightsPermissionVisitor visitor = new CollectExtendedRightsPermissionVisitor(accessToken, ObjectTypes,
					ServiceDirectorySchemaProvider.Schema);

				visitor.VisitAll(RolesCache.Instance.Roles);
				grantedExtendedRights = visitor.GrantedExtendedRights;
			}

			return grantedExtendedRights;
		}

		/// <summary>
		/// Unlike the other checks, this visitor is scoped to the "group" type alone, whatever
		/// ObjectTypes holds, and asks whether the "member" property of "group" may be written. The
		/// nullable field caches a false answer as well as a true one.
		/// </summary>
		public override bool CanAnyObjectBeAddedAsMember() {

			if (!canAnyObjectBeAddedAsMember.HasValue) {

				CollectWritePropertyPermissionVisitor visitor = new CollectWritePropertyPermissionVisitor(accessToken, new string[] { "group" }, ServiceDirectorySchemaProvider.Schema);

				visitor.VisitAll(RolesCache.Instance.Roles);
				canAnyObjectBeAddedAsMember = visitor.AllowedPropertiesInfo.IsPropertyOfObjectTypeAllowed("member",
					"group");
			}

			return canAnyObjectBeAddedAsMember.Value;

		}

		public override bool CanAnyDeletedObjectBeRestored() {
			return RestoreDeletedInfo.AllowedForAtLeastOne;
		}

		/// <summary>
		/// The object type must be given, while a null property name widens the question to any
		/// property of that type; note the helper takes the property name first and the type
		/// second.
		/// </summary>
		public override bool CanPropertyOfObjectTypeBeModified(string objectTypeArg, string propertyNameArg) {

			ExceptionHelper.ThrowIfNullOrEmpty(objectTypeArg, "objectTypeArg");

			if (propertyNameArg == null) {
				return PropertiesAllowedToModifyInfo.IsAnyPropertyOfObjectTypeAllowed(objectTypeArg);
			}

			return PropertiesAllowedToModifyInfo.IsPropertyOfObjectTypeAllowed(propertyNameArg, objectTypeArg);
		}

		public override string[] GetObjectTypesAllowedToBeCreated() {
			return GetAllowedForAsTypeNames(CreateInfo);
		}

		public override string[] GetObjectTypesAllowedToBeDeleted() {
			return GetAllowedForAsTypeNames(DeleteInfo);
		}

		public override string[] GetObjectTypesAllowedToBeRenamed() {
			return GetAllowedForAsTypeNames(RenameInfo);
		}

		public override string[] GetObjectTypesAllowedToBeRestoredFromDeleted() {
			return GetAllowedForAsTypeNames(RestoreDeletedInfo);
		}

		public override string[] GetObjectTypesAllowedToBeMoved() {
			return GetAllowedForAsTypeNames(MoveInfo);
		}

		public override void PindIAdmAggregateAllowedOperationsInfo4() {
		}

		/// <summary>
		/// The cached set is copied into a new array on each call, so a caller changing the array
		/// does not alter the cache; element order follows set enumeration.
		/// </summary>
		public override ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations() {

			if (allowedExchangeOperations == null) {

				CollectAllowedExchangeOperationsVisitor visitor = new CollectAllowedExchangeOperationsVisitor(accessToken,
				  ObjectTypes, ServiceDirectorySchemaProvider.Schema);
				visitor.VisitAll(RolesCache.Instance.Roles);

				allowedExchangeOperations = visitor.AllowedOperations;
			}

			var result = new ADM_EXCHANGEOPS_ENUM[allowedExchangeOperations.Count];
			allowedExchangeOperations.CopyTo(result);

			return result;
		}

		/// <summary>
		/// Same lazy pattern as the other info properties: the first read walks all roles with the
		/// move visitor and stores the result, so later reads cost nothing.
		/// </summary>
		private AllowedObjectTypesInfo MoveInfo {
			get {
				if (moveInfo == null) {

					CollectMoveObjectGrantedPermissionVisitor visitor = new CollectMoveObjectGrantedPermissionVisitor(accessToken, ObjectTypes,
						ServiceDirectorySchemaProvider.Schema);

					visitor.VisitAll(RolesCache.Instance.Roles);
					moveInfo = visitor.AllowedObjectTypesInfo;
				}

				return moveInfo;

			}
		}

		private AllowedObjectTypesInfo RenameInfo {
			get {
				if (renameInfo == null) {

					CollectRenameObjectGrantedPermissionVisitor visitor = new CollectRenameObjectGrantedPermissionVisitor(accessToken, ObjectTypes,
						ServiceDirectorySchemaProvider.Schema);

					visitor.VisitAll(RolesCache.Instance.Roles);
					renameInfo = visitor.AllowedObjectTypesInfo;
				}
				return renameInfo;
			}
		}

		private AllowedObjectTypesInfo CreateInfo {
			get {
				if (createInfo == null) {

					CollectCreateObjectGrantedPermissionVisitor visitor = new CollectCreateObjectGrantedPermissionVisitor(accessToken, ObjectTypes,
					  ServiceDirectorySchemaProvider.Schema);

					visitor.VisitAll(RolesCache.Instance.Roles);
					createInfo = visitor.AllowedObjectTypesInfo;
				}
				return createInfo;
			}
		}

		private AllowedPropertiesInfo PropertiesAllowedToModifyInfo {
			get {
				if (propertiesAllowedToModifyInfo == null) {

					CollectWritePropertyPermissionVisitor visitor = new CollectWritePropertyPermissionVisitor(accessToken, ObjectTypes,
						ServiceDirectorySchemaProvider.Schema);

					visitor.VisitAll(RolesCache.Instance.Roles);
					propertiesAllowedToModifyInfo = visitor.AllowedPropertiesInfo;
				}
				return propertiesAllowedToModifyInfo;
			}
		}

		private AllowedObjectTypesInfo DeleteInfo {
			get {
				if (deleteInfo == null) {

					CollectDeleteObjectGrantedPermissionVisitor visitor = new CollectDeleteObjectGrantedPermissionVisitor(accessToken, ObjectTypes,
						ServiceDirectorySchemaProvider.Schema);

					visitor.VisitAll(RolesCache.Instance.Roles);
					deleteInfo = visitor.AllowedObjectTypesInfo;

				}
				return deleteInfo;
			}
		}

		private AllowedObjectTypesInfo RestoreDeletedInfo {
			get {
				if (restoreDeletedInfo == null) {

					CollectRestoreToGrantedPermissionVisitor visitor = new CollectRestoreToGrantedPermissionVisitor(accessToken, ObjectTypes,
						ServiceDirectorySchemaProvider.Schema);

					visitor.VisitAll(RolesCache.Instance.Roles);
					restoreDeletedInfo = visitor.AllowedObjectTypesInfo;
				}
				return restoreDeletedInfo;
			}
		}

		/// <summary>
		/// Returns null rather than a list when every type is allowed, so callers must read null as
		/// "all types". GUIDs that the schema cannot resolve are skipped, so three allowed GUIDs
		/// with one unknown give two names, and nothing allowed gives an empty array.
		/// </summary>
		private static string[] GetAllowedForAsTypeNames(AllowedObjectTypesInfo allowedObjectTypesInfo) {

			if (allowedObjectTypesInfo.AllowedForAll) {
				return null;
			}

			List<string> result = new List<string>(allowedObjectTypesInfo.AllowedFor.Count);

			foreach (Guid classGuid in allowedObjectTypesInfo.AllowedFor) {

				var objectClass = ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(classGuid);

				if (objectClass != null) {
					result.Add(objectClass.Name);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Every cache field below stays null until its first query fills it.
		/// </summary>
		private AccessToken accessToken;
		private AllowedObjectTypesInfo moveInfo;
		private AllowedObjectTypesInfo renameInfo;
		private AllowedObjectTypesInfo createInfo;
		private AllowedPropertiesInfo propertiesAllowedToModifyInfo;
		private AllowedObjectTypesInfo deleteInfo;
		private HashSet<Guid> grantedExtendedRights;
		private HashSet<ADM_EXCHANGEOPS_ENUM> allowedExchangeOperations;
		private bool? canAnyObjectBeAddedAsMember;
		private AllowedObjectTypesInfo restoreDeletedInfo;
	}
}

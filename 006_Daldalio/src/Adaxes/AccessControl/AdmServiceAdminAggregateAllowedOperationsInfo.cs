/*
 * Grants everything for a service administrator: each boolean check returns true without
 * consulting roles, and no access token is taken. The type-name lists return null, which under the
 * convention of the role-based counterpart means every type is allowed. Extended rights come from
 * a static helper over the object types, and Exchange operations cover every defined value of the
 * enum.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.AccessControl {
	public class AdmServiceAdminAggregateAllowedOperationsInfo : AdmAggregateAllowedOperationsInfo {

		public AdmServiceAdminAggregateAllowedOperationsInfo(string[] objectTypes)
			: base(objectTypes) {
		}

		public override bool CanAnyObjectBeMoved() {

			return true;
		}

		public override bool CanAnyObjectBeRenamed() {

			return true;
		}

		public override bool CanAnyObjectBeCreated() {

			return true;
		}

		public override bool CanPropertyBeModified(string propertyNameArg) {

			return true;
		}

		public override bool CanAnyObjectBeDeleted() {

			return true;
		}

		protected override ICollection<Guid> GetGrantedExtendedRightsCore() {

			return CollectExtendedRightsPermissionVisitor.GetAllExtendedRightsGuids(ObjectTypes);
		}

		/// <summary>
		/// Enum.GetValues returns every declared member, so newly added enum values are granted
		/// automatically.
		/// </summary>
		public override ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations() {

			var enumValues = Enum.GetValues(typeof(ADM_EXCHANGEOPS_ENUM));
			var result = new List<ADM_EXCHANGEOPS_ENUM>(enumValues.Length);

			foreach (var enumValue in enumValues) {
				result.Add((ADM_EXCHANGEOPS_ENUM)enumValue);
			}

			return result.ToArray();
		}

		public override bool CanAnyObjectBeAddedAsMember() {

			return true;
		}

		public override bool CanAnyDeletedObjectBeRestored() {

			return true;
		}

		public override bool CanPropertyOfObjectTypeBeModified(string objectTypeArg, string propertyNameArg) {

			return true;
		}

		/// <summary>
		/// Null here means "all types", matching the role-based class, where null is returned when
		/// AllowedForAll is set.
		/// </summary>
		public override string[] GetObjectTypesAllowedToBeCreated() {

			return null;
		}

		public override string[] GetObjectTypesAllowedToBeDeleted() {

			return null;
		}

		public override string[] GetObjectTypesAllowedToBeRenamed() {

			return null;
		}

		public override string[] GetObjectTypesAllowedToBeRestoredFromDeleted() {

			return null;
		}

		public override string[] GetObjectTypesAllowedToBeMoved() {

			return null;
		}

		public override void PindIAdmAggregateAllowedOperationsInfo4() {
		}
	}
}

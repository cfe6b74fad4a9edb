/*
 * Wraps one LDAP filter component with a mutable processed flag, exposing the component's fields
 * through read-only pass-through properties.
 */
using Daldalio.Adaxes.Ldap.Filter;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing {
	internal class LdapFilterComponentInfo {
		readonly LdapFilterComponent filterComponent;
		/// <summary>
		/// Starts false and changes only through the IsProcessed setter.
		/// </summary>
		bool isProcessed;

		/// <summary>
		/// Stores the reference without a null check, so a null component makes every pass-through
		/// property throw when read.
		/// </summary>
		public LdapFilterComponentInfo(LdapFilterComponent filterComponent) {
			this.filterComponent = filterComponent;
		}

		public LdapFilterComponent FilterComponent => filterComponent;

		public bool IsProcessed {
			get => isProcessed;
			set => isProcessed = value;
		}

		public LdapFilterComponentType ComponentType => filterComponent.ComponentType;

		public LdapMatchingType? MatchingType => filterComponent.MatchingType;

		public string AttributeName => filterComponent.AttributeName;

		public bool Dn => filterComponent.Dn;

		public string MatchingRule => filterComponent.MatchingRule;

		public string Value => filterComponent.Value;

		public string[] Values => filterComponent.Values;
	}
}

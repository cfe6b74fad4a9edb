namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Represents known backend objects.
	/// </summary>
	public enum WellKnownBackendObject {
		/// <summary>
		/// Represents the well-known backend object BusinessUnitsContainer.
		/// </summary>
		BusinessUnitsContainer,

		/// <summary>
		/// Represents the well-known backend object ManagedDomainsContainer.
		/// </summary>
		ManagedDomainsContainer,

		/// <summary>
		/// Represents the well-known backend object AccessControlRolesContainer.
		/// </summary>
		AccessControlRolesContainer,

		/// <summary>
		/// Represents the well-known backend object BusinessRulesContainer.
		/// </summary>
		BusinessRulesContainer,

		/// <summary>
		/// Represents the well-known backend object PropertyPatternsContainer.
		/// </summary>
		PropertyPatternsContainer,
	}
}

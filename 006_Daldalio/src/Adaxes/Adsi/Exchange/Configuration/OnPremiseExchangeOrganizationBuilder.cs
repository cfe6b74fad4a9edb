using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a configuration object builder for the <see cref="OnPremiseExchangeOrganization"/> class.
	/// </summary>
	internal class OnPremiseExchangeOrganizationBuilder : ExchangeOrganizationBuilder
	{
		/// <summary>
		/// Callers fill this list directly; it must be complete before BuildObject, which reads it
		/// once in PreInit.
		/// </summary>
		private readonly List<ExchangeAdministrativeGroupBuilder> administrativeGroups =
			new List<ExchangeAdministrativeGroupBuilder>();
		private bool isAccessibleViaLdap;

		/// <summary>
		/// Initializes a new instance of the <see cref="OnPremiseExchangeOrganizationBuilder"/> class.
		/// </summary>
		/// <param name="dn">The distinguished name.</param>
		public OnPremiseExchangeOrganizationBuilder(DN dn)
			: base(dn)
		{
		}

		/// <summary>
		/// Builds an object.
		/// </summary>
		public override ExchangeOrganization BuildObject()
		{
			// Uses the constructor that looks up the hybrid configuration itself.
			return new OnPremiseExchangeOrganization(this);
		}

		/// <summary>
		/// The list of administrative groups.
		/// </summary>
		public List<ExchangeAdministrativeGroupBuilder> AdministrativeGroups
		{
			get { return administrativeGroups; }
		}

		/// <summary>
		/// If <c>true</c>, the organization servers are accessible via LDAP.
		/// </summary>
		public bool IsAccessibleViaLdap
		{
			get { return isAccessibleViaLdap; }
			set { isAccessibleViaLdap = value; }
		}
	}
}

using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a builder for the <see cref="ExchangeServer"/> configuration object.
	/// </summary>
	internal class ExchangeServerBuilder : ExchangeConfigurationObjectBuilder
	{
		private string				serialNumber;
		private DN					administrativeGroupDN;
		private DN					siteDN;
		private string				fqdn;
		private string				legacyExchangeDN;
		private string				responsibleMtaServer;
		private ExchangeServerRoles roles;
		private bool				isFrontendServer;
		/// <summary>
		/// Filled after construction for later versions, so the list stays mutable and is exposed
		/// as the live instance rather than a copy.
		/// </summary>
		private readonly List<ExchangeMailboxDatabaseBuilder> mailboxDatabases = new List<ExchangeMailboxDatabaseBuilder>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ExchangeServerBuilder"/> class.
		/// </summary>
		/// <param name="dn">The distinguished name.</param>
		public ExchangeServerBuilder(DN dn) : base(dn)
		{
		}

		/// <summary>
		/// Builds the object.
		/// </summary>
		/// <param name="parentObject">The parent object.</param>
		public override ExchangeConfigurationObject BuildObject(ExchangeConfigurationObject parentObject)
		{
			// The cast throws InvalidCastException when the parent is not an administrative group,
			// so servers must only be built under one.
			return BuildObject((ExchangeAdministrativeGroup)parentObject);
		}

		#region Properties

		/// <summary>The "serialNumber" attribute is used to store the Exchange version of the server. </summary>
		public string SerialNumber
		{
			get { return serialNumber; }
			set { serialNumber = value; }
		}

		/// <summary>The DN of the Exchange administrative group where the server is located.</summary>
		public DN AdministrativeGroupDN
		{
			get { return administrativeGroupDN; }
			set { administrativeGroupDN = value; }
		}

		/// <summary>The DN of the site where the server is located.</summary>
		public DN SiteDN
		{
			get { return siteDN; }
			set { siteDN = value; }
		}

		/// <summary>
		/// The "networkAddress" attribute is used to store the FQDN of a server. An Exchange server can have
		/// multiple FQDNs, but the CAS RPC endpoint uses the first FQDN listed in the "networkAddress" attribute,
		/// which starts with the "ncacn_ip_tcp:" value.
		/// </summary>
		public string Fqdn
		{
			get { return fqdn; }
			set { fqdn = value; }
		}

		///<summary>The "legacyExchangeDN" attribute is used to store the legacy Exchange Server distinguished name.</summary>
		public string LegacyExchangeDN
		{
			get { return legacyExchangeDN; }
			set { legacyExchangeDN = value; }
		}

		/// <summary>The distinguished name of the responsible MTA server.</summary>
		public string ResponsibleMtaServer
		{
			get { return responsibleMtaServer; }
			set { responsibleMtaServer = value; }
		}
		
		/// <summary>Exchange server roles.</summary>
		public ExchangeServerRoles Roles
		{
			get { return roles; }
			set { roles = value; }
		}

		/// <summary>Whether the Exchange server is a frontend one.</summary>
		public bool IsFrontendServer
		{
			get { return isFrontendServer; }
			set { isFrontendServer = value; }
		}

		/// <summary>
		/// List of mailbox databases that are hosted on the server.
		/// For Exchange versions 2003, these databases are specified as "homeMDB" attributes of the server -
		/// this list is built during object initialization.
		/// For Exchange versions 2007 and later, this list is built after the list of mailbox databases is
		/// obtained and object initialization steps are completed for the mailbox databases.
		/// </summary>
		public IList<ExchangeMailboxDatabaseBuilder> MailboxDatabases
		{
			// Callers add to this list directly; replacing it with a copy would lose those
			// additions.
			get { return mailboxDatabases; }
		}

		#endregion

		/// <summary>
		/// Builds an <see cref="ExchangeServer"/> object
		/// from the builder and the supplied administrative group.
		/// </summary>
		public ExchangeServer BuildObject(ExchangeAdministrativeGroup administrativeGroup)
		{
			// Each call creates a new server object; the builder can be reused for several groups.
			return new ExchangeServer(this, administrativeGroup);
		}
	}
}

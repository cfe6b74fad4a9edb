using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Tracks the Exchange organizations that give no directory change signal (on-premises ones
	/// whose containers cannot be read over LDAP, and Exchange Online ones): once the interval has
	/// passed since the last check, each organization is built anew through the builder and compared
	/// with the one the configuration holds.
	/// </summary>
	internal class DirtyCompareChangesTracker : ExchangeConfigurationChangesTracker
	{
		private readonly TimeSpan checkInterval;
		private readonly IExchangeConfigurationBuilder builder;
		private readonly List<ExchangeOrganization> organizations = new List<ExchangeOrganization>();
		private DateTime lastCheckTimeUtc = DateTime.UtcNow;

		/// <param name="checkInterval">How long to wait between two comparisons.</param>
		/// <param name="builder">Builds the organizations anew.</param>
		public DirtyCompareChangesTracker(TimeSpan checkInterval, IExchangeConfigurationBuilder builder)
		{
			this.checkInterval = checkInterval;
			this.builder = builder ?? throw new ArgumentNullException(nameof(builder));
		}

		/// <summary>
		/// Adds an organization to compare.
		/// </summary>
		public void AddOrganization(ExchangeOrganization organization)
		{
			if (organization == null)
			{
				throw new ArgumentNullException(nameof(organization));
			}

			organizations.Add(organization);
		}

		/// <summary>
		/// False until the interval has passed; then true when an organization can no longer be
		/// built or differs from the one it was built as before.
		/// </summary>
		public override bool HasChanged()
		{
			DateTime now = DateTime.UtcNow;
			if (organizations.Count == 0 || now - lastCheckTimeUtc < checkInterval)
			{
				return false;
			}
			lastCheckTimeUtc = now;

			foreach (ExchangeOrganization organization in organizations)
			{
				ExchangeOrganization current;
				if (organization is OnPremiseExchangeOrganization onPremiseOrganization)
				{
					current = builder.BuildOnPremiseOrganization(onPremiseOrganization.ForestName);
				}
				else if (organization is ExchangeOnlineOrganization onlineOrganization)
				{
					current = builder.BuildM365Organization(onlineOrganization.TenantId);
				}
				else
				{
					continue;
				}

				if (current == null)
				{
					return true;
				}

				var compareVisitor = new CompareOrganizationVisitor(organization);
				compareVisitor.VisitOrganization(current);
				if (compareVisitor.IsModified)
				{
					return true;
				}
			}

			return false;
		}
	}
}

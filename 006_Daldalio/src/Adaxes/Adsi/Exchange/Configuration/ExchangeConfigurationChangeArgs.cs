/*
 * Carries the organizations a reload added and removed; null lists become empty arrays, so
 * handlers can enumerate both without null checks.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	internal class ExchangeConfigurationChangeArgs : EventArgs
	{
		public IList<ExchangeOrganization> Added { get; }
		public IList<ExchangeOrganization> Removed { get; }

		public ExchangeConfigurationChangeArgs(IList<ExchangeOrganization> addedOrganizations,
											   IList<ExchangeOrganization> removedOrganizations)
		{
			Added = addedOrganizations ?? Array.Empty<ExchangeOrganization>();
			Removed = removedOrganizations ?? Array.Empty<ExchangeOrganization>();
		}
	}
}

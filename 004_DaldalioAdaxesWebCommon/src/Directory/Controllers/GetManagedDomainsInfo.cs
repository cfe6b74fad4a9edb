using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	/// <summary>
	/// Carries the managed domain list together with a flag about registered Exchange Online
	/// organizations.
	/// </summary>
	public class GetManagedDomainsInfo
	{
		private bool isAnyExchangeOnlineOrganizationRegistered;
		private IList<ManagedDomain> managedDomains;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetManagedDomainsInfo"/> class.
		/// </summary>
		/// <param name="isAnyExchangeOnlineOrganizationRegistered">If set to <c>true</c> [is any exchange online organization registered].</param>
		/// <param name="managedDomains">The managed domains.</param>
		public GetManagedDomainsInfo(bool isAnyExchangeOnlineOrganizationRegistered, IList<ManagedDomain> managedDomains)
		{
			// A null list is rejected. An empty list is accepted.
			if (managedDomains == null)
			{
				throw new ArgumentNullException("managedDomains");
			}

			this.isAnyExchangeOnlineOrganizationRegistered = isAnyExchangeOnlineOrganizationRegistered;
			// The list is stored by reference, so changes the caller makes later show up through
			// ManagedDomains.
			this.managedDomains = managedDomains;
		}

		/// <summary>
		/// Gets a value indicating whether [is any exchange online organization registered].
		/// </summary>
		/// <value><c>true</c> if [is any exchange online organization registered]; otherwise, <c>false</c>.</value>
		public bool IsAnyExchangeOnlineOrganizationRegistered
		{
			get { return this.isAnyExchangeOnlineOrganizationRegistered; }
		}

		/// <summary>
		/// Gets the managed domains.
		/// </summary>
		/// <value>The managed domains.</value>
		public IList<ManagedDomain> ManagedDomains
		{
			get { return this.managedDomains; }
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	/// <summary>
	/// Contains information about MS 365 account.
	/// </summary>
	internal class M365AccountInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="M365AccountInfo"/> class.
		/// </summary>
		/// <param name="userPrincipalName">The User Principal Name (UPN) of the user account.</param>
		/// <param name="objectId">The identifier of user account in Azure AD (Object Id).</param>
		/// <param name="location">The country of domicile for a user object in two-letter ISO 3166 format (e.g. 'US', 'RU' etc.)</param>
		/// <param name="blocked">Determines whether a user is blocked or not.</param>
		/// <param name="immutableId">OnPremisesImmutableId of user</param>
		/// <param name="lastDirSyncTime">
		/// Indicates the last time at which the object was synced with the on-premises directory. The Timestamp type represents date and time information using ISO 8601 format and is always in UTC time. For example, the midnight UTC on Jan 1, 2014 is 2014-01-01T00:00:00Z
		/// </param>
		public M365AccountInfo(string userPrincipalName, string objectId, string location, bool blocked, string immutableId, DateTime? lastDirSyncTime)
		{
			this.userPrincipalName = userPrincipalName;
			this.objectId = objectId;
			this.immutableId = immutableId;
			this.location = location;
			this.blocked = blocked;
			this.lastDirSyncTime = lastDirSyncTime;

			// Starts empty; callers fill it through the Licenses list after construction, since
			// the constructor takes no licenses.
			licenses = new List<M365UserLicense>();
		}

		/// <summary>
		/// Returns the User Principal Name (UPN) property.
		/// </summary>
		public string UserPrincipalName
		{
			get { return userPrincipalName; }
		}

		/// <summary>
		/// Returns the Object Id property.
		/// </summary>
		public string ObjectId
		{
			get { return objectId; }
		}

		/// <summary>
		/// Returns the Licenses property.
		/// </summary>
		public IList<M365UserLicense> Licenses
		{
			// Returns the live list, not a copy, so callers can add licenses to this account.
			get { return licenses; }
		}

		/// <summary>
		/// Returns the ImmutableId property.
		/// </summary>
		public string ImmutableId
		{
			get { return immutableId; }
		}

		/// <summary>
		/// Returns the Location property.
		/// </summary>
		public string Location
		{
			get { return location; }
		}

		/// <summary>
		/// Returns the Blocked property.
		/// </summary>
		public bool Blocked
		{
			get { return blocked; }
		}

		/// <summary>
		/// Calculated field. Last time at which the object was synced with the on-premises directory. 
		/// The Timestamp type represents date and time information using ISO 8601 format and is always in UTC time. 
		/// For example, the midnight UTC on Jan 1, 2014 is 2014-01-01T00:00:00Z
		/// </summary>
		public DateTime? LastDirSyncTime
		{
			get { return lastDirSyncTime; }
		}

		/// <summary>
		/// Determines if user has license with exchange
		/// </summary>
		public bool HasLicenseWithExchange()
		{
			// Services named in the configured ignore list never count as Exchange, even when
			// enabled.
			IList<string> ignoredServices = M365ConfigurationSettings.Instance.IgnoreExchangeServices;

			foreach (M365UserLicense license in licenses)
			{
				// Needs only one enabled Exchange service in any license; disabled services are
				// skipped.
				if (license.Services.Any(x => x.Enabled && x.IsExchangeService(ignoredServices)))
				{
					return true;
				}
			}

			// Also the result when the account has no licenses.
			return false;
		}

		/// <summary>
		/// Set once in the constructor; the type exposes no setters.
		/// </summary>
		private readonly string userPrincipalName;
		private readonly string objectId;
		private readonly string location;
		private readonly List<M365UserLicense> licenses;
		private readonly bool blocked;
		private readonly string immutableId;
		private readonly DateTime? lastDirSyncTime;
	}
}

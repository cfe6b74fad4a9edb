using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
	/// <summary>
	/// Represents info about user in approval requests.
	/// Currently it contains account name and UPN.
	/// </summary>
	public class ApprovalRequestUserInfo
	{
		/// <summary>
		/// Shared instance with null object info. Its UpnName is always null.
		/// </summary>
		private static ApprovalRequestUserInfo notAvailableUserInfo = new ApprovalRequestUserInfo(null);
		private BoundDirectoryObjectInfo objectInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="ApprovalRequestUserInfo"/> class.
		/// </summary>
		/// <param name="objectInfo">The object info.</param>
		private ApprovalRequestUserInfo(BoundDirectoryObjectInfo objectInfo)
		{
			this.objectInfo = objectInfo;
		}

		/// <summary>
		/// Gets the <see cref="BoundDirectoryObjectInfo"/> instance incapsulated in this instance.
		/// </summary>
		public BoundDirectoryObjectInfo ObjectInfo
		{
			get { return this.objectInfo; }
		}

		/// <summary>
		/// Gets the string representing UPN name.
		/// </summary>
		/// <value>The UPN name.</value>
		public string UpnName
		{
			get
			{
				string result = null;

				if (this.objectInfo != null)
				{ // * In case we have an object info
					// Try to use UPN attribute
					string upn = this.objectInfo.GetPropertyValue<string>("userPrincipalName");
					// An empty UPN is treated as missing and falls through to the sAMAccountName
					// form.
					if (!string.IsNullOrEmpty(upn))
					{ // * In case UPN exists
						return upn;
					}

					// Build UPN from SAM and domain name
					string samAccountName = this.objectInfo.GetPropertyValue<string>("sAMAccountName");
					// Builds the name as account name, "@", then the domain that
					// Transform.ExtractDomainNameFromDN derives from the object's DN. Null when
					// neither attribute is present.
					if (samAccountName != null)
					{ // * In case SAM exists
						// Extract domain name from object path
						result = samAccountName + "@" + Transform.ExtractDomainNameFromDN(new DN(this.objectInfo.Path.DN));
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Creates <see cref="ApprovalRequestUserInfo"/> instance from given AO.
		/// </summary>
		/// <param name="admObject">ADSI object to take data from.</param>
		/// <returns>New instance of <see cref="ApprovalRequestUserInfo"/>.</returns>
		public static ApprovalRequestUserInfo Create(IAdmTop admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}

			BoundDirectoryObjectInfo info = new BoundDirectoryObjectInfo(admObject);
			// Prefetches exactly the two attributes that UpnName reads.
			info.FetchProperties(new string[] { "sAMAccountName", "userPrincipalName" });
			return new ApprovalRequestUserInfo(info);
		}

		/// <summary>
		/// Gets instance of <see cref="ApprovalRequestUserInfo"/> that represents object whose info is not available.
		/// </summary>
		public static ApprovalRequestUserInfo NotAvailableUserInfo
		{
			get { return notAvailableUserInfo; }
		}
	}
}

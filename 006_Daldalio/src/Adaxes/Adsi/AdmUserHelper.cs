/*
 * Static helpers that read and write computed or cached user properties of IAdmUser and IAdmObject
 * instances. They cover account control flags, expiry and lockout state, password self-service
 * data, Microsoft 365 license data and unique name generation. Most methods cast the incoming
 * object to ADSI interfaces (IADsUser, IADs, IAdmPropertyList) and work through Get and Put on its
 * property cache, binding further directory objects only when a value lives elsewhere. Lockout
 * checks bind RootDSE and the domain object, and name generation runs directory searches. Date
 * getters map special large-integer values to the sentinel dates declared at the end of the class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Adsi
{
	//=============================================================================
	// Helper class for last level cached IADsUser properties.
	//=============================================================================
	internal static class AdmUserHelper
	{
	    //=========================================================================
	    public static int PssVerificationCodeLength
	    //=========================================================================
	    {
            // Falls back to DefaultPssVerificationCodeLength (4) when the configured SMS code
            // length is zero or negative, so a configured 6 yields 6 and a configured 0 yields 4.
            get
            {
                // Read on every access, so configuration changes take effect without caching here.
                int verificationCodeLength = PasswordSelfServiceConfig.Current.SmsVerificationCodeLength;
                return verificationCodeLength >= 1 ? verificationCodeLength : DefaultPssVerificationCodeLength;
            }
	    }

		//=========================================================================
		public static IAdmActionLog GetActionLog(IAdmUser user)
		//=========================================================================
		{
			// get adm-ActionLog from the cache
			IAdmObject obj = (IAdmObject) user;

			// get user action log
			var actionLogDN = (string) ((IADsUser) user).Get("adm-ActionLog");
			// The action log DN stored on the user is resolved against the backend server over
			// LDAP, not against the server the user object was bound from.
			AdsPath actionLogPath = new AdsPath("LDAP", 
				BackendInfo.Instance.Server, actionLogDN);

			// get actionLog
			string[] actionLogNames = { "adm-InspectedObjectGuid" };
			// The log is bound with the caller's client context and pipelined mode, and only
			// adm-InspectedObjectGuid is requested for loading.
			return (IAdmActionLog) AdmObjectBinder.BindToObject(actionLogPath, 
				obj.ObjectInfo.ClientContext, obj.Pipelined, actionLogNames);
		}


		//=========================================================================
		public static bool GetUserAccountControlFlag(IAdmUser user,
			ADS_USER_FLAG_ENUM flag)
		//=========================================================================
		{
			// Tests a single bit of the cached userAccountControl, e.g. value 0x202 with flag 0x2
			// gives true.
			return ((int) ((IADsUser) user).Get("userAccountControl") & (int)flag) != 0;
		}

		//=========================================================================
		public static void SetUserAccountControlFlag(IAdmUser user, 
			bool set, ADS_USER_FLAG_ENUM flag)
		//=========================================================================
		{
			// The value holds either the flag bit or zero, and the same flag is registered as the
			// item mask for userAccountControl. For example, flag 0x2 with set=false puts 0 with
			// mask 0x2.
			int val = set ? (int)flag : 0;
			((IADsUser)user).Put("userAccountControl", val);
			((IAdmPropertyList) user).PutPropertyItemMask("userAccountControl", (int) flag);
		}

		//=========================================================================
		public static DateTime GetAccountExpirationDate(IAdmUser user)
		//=========================================================================
		{
			// accountExpires is a FILETIME-style large integer in 100-nanosecond ticks.
			IADsLargeInteger val = (IADsLargeInteger) ((IADsUser)user).Get("accountExpires");
			// Zero maps to timeUnspecified (1601-01-01), and values recognized by IsNever map to
			// neverExpiresTime (1970-01-01). Anything else converts to local time via
			// FromFileTime.
			long time = AdsLargeInteger.ToInt64(val);
			if (time == 0)
				return timeUnspecified;
			return AdsLargeInteger.IsNever(time) ?
				neverExpiresTime : DateTime.FromFileTime(time);
		}

		//=========================================================================
		public static void SetAccountExpirationDate(IAdmUser user, DateTime value)
		//=========================================================================
		{
			// Inverse of GetAccountExpirationDate for the never case: passing the neverExpiresTime
			// sentinel writes long.MaxValue instead of converting 1970-01-01 as a real date.
			IADsLargeInteger val = 
				value.Equals(neverExpiresTime) ? new AdsLargeInteger(long.MaxValue) :
				AdsiConvert.ToAdsLargeInteger(value);
			((IADsUser)user).Put("accountExpires", val);
		}

		//=========================================================================
		public static bool GetIsAccountLocked(IAdmUser user)
		//=========================================================================
		{
			// First, try to use new, computed attribute
			try
			{
				// msDS-User-Account-Control-Computed already reflects lockout expiry, so when it
				// is present no time arithmetic is needed.
				int flags = (int) (ADS_USER_FLAG_ENUM)
					((IADsUser)user).Get("msDS-User-Account-Control-Computed");
				return (flags & (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT) ==
					(int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT;
			}
			catch (COMException e)
			{
				// Only a missing property triggers the fallback below; any other COM error
				// propagates to the caller.
				if (e.ErrorCode != AdsErrorPropertyNotFound)
					throw;
			}

			// If there no "msDS-User-Account-Control-Computed", perform soft lockout check
			IADsLargeInteger permanentLockoutTime = null;
			// A user that has never been locked may have no lockoutTime, which is treated the same
			// as zero.
			try
			{
				// The variable first holds the user's lockoutTime and is later reused for the
				// domain's lockoutDuration.
				permanentLockoutTime = (IADsLargeInteger)
					((IADsUser)user).Get("lockoutTime");
			}
			catch (COMException e)
			{
				if (e.ErrorCode != AdsErrorPropertyNotFound)
					throw;
			}

			// Zero or a missing lockoutTime means not locked, so binding RootDSE and the domain is
			// skipped entirely.
			long val = permanentLockoutTime == null ?
				0 : AdsLargeInteger.ToInt64(permanentLockoutTime);
			// Lockout duration is a domain-wide setting and is read from the default naming
			// context of the same server, so time and policy come from one controller.
			if (val > 0)
			{
				// Get lockoutDuration (it's a domain attribute)
				IAdmObject obj = (IAdmObject) user;

				//
				// Get RootDSE from the server we found this user on (AD233704)
				//
				IAdmObject rootDSE = AdmObjectBinder.BindToObject(
					new AdsPath(obj.ObjectInfo.Path.Namespace, 
					obj.ObjectInfo.Path.Server, "RootDSE"));

				// get LockoutDuration from this domain (AD250268)
				IAdmObject rootDomain = AdmObjectBinder.BindToObject(
					new AdsPath(obj.ObjectInfo.Path.Namespace,
					obj.ObjectInfo.Path.Server, (string) ((IADs) rootDSE).Get("defaultNamingContext")),
					null, false, new string[] { "lockoutDuration" });
				// lockoutDuration is stored as a negative interval in 100-nanosecond ticks.
				permanentLockoutTime = (IADsLargeInteger) ((IADs) rootDomain).Get("lockoutDuration");

				// long.MinValue marks a lockout that lasts until an administrator unlocks the
				// account, so it returns true without any time comparison.
				long value = AdsLargeInteger.ToInt64(permanentLockoutTime);

				// is account permanently locked?
				if (value == long.MinValue)
					return true;

				// account locked for defined time?
				value = Math.Abs(value);

				// currentTime of the used server (AD233704)
				DateTime timeNow = Transform.ParseGeneralizedTime(
					(string) ((IADs) rootDSE).Get("currentTime"));

				// Example: a lockoutDuration of -18000000000 ticks becomes 18000000000 after
				// Math.Abs, which is 30 minutes. A lockoutTime at 10:00 UTC then stays locked
				// while the server's currentTime is before 10:30.
				TimeSpan lockoutDuration = new TimeSpan(value);

				// determine when account was really locked
				// (last lockout + duration of the lockout)
				DateTime lockTimeActual =
					DateTime.FromFileTimeUtc(val).Add(lockoutDuration);

				// is account still locked?
				if ( lockTimeActual > timeNow)
					return true;
			}

			// Reached when lockoutTime is zero or absent, or the lockout window has already
			// passed.
			return false;
		}

		//=========================================================================
		public static void SetIsAccountLocked(IAdmUser user, bool value)
		//=========================================================================
		{
			// Locking cannot be requested through this setter, so true is rejected with ADS
			// bad-parameter. Only unlocking is supported.
			if (value)
				throw new ComExceptionBuilder(AdsErrorBadParameter, null).CreateException();

			// Unlocking writes a newly constructed AdsLargeInteger to lockoutTime.
			AdsLargeInteger lockoutTime = new AdsLargeInteger();
			((IADsUser)user).Put("lockoutTime", lockoutTime);
		}

		//=========================================================================
		public static DateTime GetDateTimeProperty(IAdmUser user, string propertyName)
		//=========================================================================
		{
			// Unlike the expiry getters, this generic getter has no sentinel dates to return.
			IADsLargeInteger dateTime = (IADsLargeInteger)
				((IADsUser)user).Get(propertyName);

			// Never and unspecified values are reported as a property-not-in-cache error, so
			// callers see them the same as an absent attribute.
			if (AdsLargeInteger.IsNever(dateTime) ||
				AdsLargeInteger.IsUnspecified(dateTime))
			{
				// The exception carries the requested property name.
				throw new PropertyNotInCacheExceptionBuilder(propertyName).CreateException();
			}

			// Reached only for real timestamps.
			return AdsiConvert.ToDateTime(dateTime);
		}

		//=========================================================================
		public static string GetEffectivePolicyDN(IAdmObject admObj)
		//=========================================================================
		{
			// The policy lookup runs on the non-pipelined view of the object; the false argument
			// is passed through unchanged.
			PasswordSelfServicePolicy policy = PasswordSelfServicePolicyCollection
				.Create().GetEffectivePolicy(admObj.AsNonPipelined(), false);
			// With no policy applying to the object, a DirectoryComException with Win32 code 8240
			// is thrown instead of returning null.
			if (policy == null)
			{
				throw new DirectoryComException(
					PasswordSelfServiceStrings.ErrorNoEffectivePolicy,
					ComHresult.FromWin32(8240));
			}
			// Returns the DN of the effective policy as a string.
			return policy.PolicyDN.ToString();
		}

		//=========================================================================
		public static string GetEnrollmentPolicyDN(IAdmObject admObj)
		//=========================================================================
		{
		    // Returns the cached attribute as-is, with no check for a missing policy.
		    return (string) ((IADs) admObj).Get("adm-PasswordSelfServiceEnrollmentPolicyDN");
		}

		//=========================================================================
		public static DateTime GetPasswordExpirationDate(IAdmObject admObj)
		//=========================================================================
		{
			// Goes through AdsiHelper, which can yield null, unlike the direct Get used in
			// GetAccountExpirationDate.
			var time = AdsiHelper.GetAttributeValue<AdsLargeInteger>(admObj, "adm-PasswordExpires");

			// Null and unspecified both map to timeUnspecified, so callers see one value for "no
			// expiry information".
			if (time == null || AdsLargeInteger.IsUnspecified(time))
				return timeUnspecified;

			// Never maps to neverExpiresTime, the same sentinel used by the account expiry getter.
			return
				AdsLargeInteger.IsNever(time) ? neverExpiresTime :
				AdsiConvert.ToDateTime(time);
		}

		//=========================================================================
		public static void UnblockUser(IAdmObject admObj)
		//=========================================================================
		{
			// The blocked state is read through the pipelined view, while the reset below goes to
			// the object passed in.
			IPasswordSelfServiceOps pssUser = (IPasswordSelfServiceOps)
				AdsiHelper.GetPipelined(admObj, false);
			// Unblocking a user that is not blocked is an error, reported with ADS
			// invalid-user-object.
			if (!pssUser.IsBlocked)
			{
				// Uses the localized text for a user that is not blocked.
				throw new DirectoryComException(
					PasswordSelfServiceStrings.ErrorUserNotBlocked,
					AdsErrorInvalidUserObject);
			}

			((IADs) admObj).Put("adm-PasswordSelfServiceUnblockTimestamp", null);
			((IAdmTop) admObj).SetInfoEx(
				new string[] { "adm-PasswordSelfServiceUnblockTimestamp" });
		}

		//=========================================================================
		public static string GeneratePssVerificationCode()
		//=========================================================================
		{
		    // Minimum and maximum length are both this value, so every code has exactly that many
		    // characters.
		    int length = PssVerificationCodeLength;
            // The only character set passed is the ten decimal digits, so codes are purely
            // numeric, e.g. length 4 gives something like "0831".
            return PasswordGenerator.Generate(length, length, null, null, null, "0123456789", null);
		}

        //=========================================================================
        public static string GetAssociatedTenantDN(IAdmObject admObject)
        //=========================================================================
        {
            // Returns the DN stored in adm-AssociatedO365Tenant as read through AdsiHelper.
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-AssociatedO365Tenant");
        }

        //=========================================================================
        public static IAdmM365AccountProperties GetMicrosoft365Properties(
            IAdmObject admObject, bool initializeServices = true)
        //=========================================================================
        {
            // The tenant is resolved from the pipelined view, while properties are later read from
            // the object passed in.
            IAdmObject pipelinedAdmObject = AdsiHelper.GetPipelined(admObject);
            // The lookup returns null when no tenant is associated with the object.
            M365Tenant tenant = M365TenantManager.Instance.GetAssociatedTenant(pipelinedAdmObject);
            // No tenant associated with the object is reported as a DirectoryComException with
            // Win32 code 8333.
            if (tenant == null)
            {
                throw new DirectoryComException(Microsoft365Strings.ErrorNoTenantAssociatedWithUser,
                    ComHresult.FromWin32(8333));
            }

            // A tenant without stored credentials is reported separately, with code 8245 and the
            // tenant name in the message.
            if (tenant.Credential == null)
            {
                throw new DirectoryComException(String.Format(CultureInfo.CurrentCulture,
                    Microsoft365Strings.ErrorNoCredentialsForAssociatedTenantTemplate,
                    tenant.Name), ComHresult.FromWin32(8245));
            }

            ((IADs) admObject).GetInfoEx(new object[] {
                PropertyNameAccountLocation, PropertyNameAccountLicenses,
                PropertyNameSignInBlocked, PropertyNameLastDirSyncTime, PropertyNameObjectId
                }, 0);

            // Each value below is read from the property list after the five names above were
            // requested with GetInfoEx.
            IAdmPropertyList pl = (IAdmPropertyList) admObject;

            // A missing license attribute becomes an empty array, so every SKU is then treated as
            // unassigned.
            string[] licenses = AdsiHelper.GetAttributeValues<string>(pl, PropertyNameAccountLicenses) ?? new string[] { };
            // Collects one license entry for each enabled SKU.
            var licenseAssignments = new List<AdmM365License>();
            // Iterates the tenant's SKUs in their sorted order, so the result order follows
            // GetSkusSorted.
            foreach (M365Sku sku in tenant.GetSkusSorted())
            {
                // Disabled SKUs are left out of the result entirely, even if the user holds them.
                if (!sku.Enabled)
                    continue;

                // The SKU part number from this info is what gets matched against the user's
                // license strings.
                AdmM365SkuInfo admSkuInfo = sku.ToAdmSkuInfo();
                // License assignment is decided by matching the SKU part number against the user's
                // license strings.
                bool isSkuAssigned = AdmM365AccountPersistHelper.IsLicenseAssigned(admSkuInfo.SkuPartNumber, licenses);

                // Stays null when initializeServices is false, so callers then get licenses
                // without service details.
                AdmM365ServiceAssignment[] serviceAssignments = null;
                // Services are only built when the caller asks for them.
                if (initializeServices)
                {
                    // Services are built in their sorted order.
                    var skuServices = sku.GetServicesSorted();
                    // The array has one slot for each service of the SKU.
                    serviceAssignments = new AdmM365ServiceAssignment[skuServices.Length];
                    // Each slot gets its own assignment object.
                    for (int i = 0; i < skuServices.Length; i++)
                    {
                        // The current service of the SKU.
                        var skuService = skuServices[i];
                        // Each assignment is built from its service.
                        var serviceAssignment = new AdmM365ServiceAssignment(skuService);
                        // A service can only count as assigned when its SKU is assigned as well.
                        if (isSkuAssigned && AdmM365AccountPersistHelper.IsServiceAssigned(admSkuInfo.SkuPartNumber, skuService.ServiceName, licenses))
                        {
                            // Assigned services are also marked as not modifiable.
                            serviceAssignment.Assigned = true;
                            // Together with the line above, these are the only assignments marked
                            // as fixed.
                            serviceAssignment.AssignedModificationEnabled = false;
                        }
                        // Unassigned services are stored with their default flags.
                        serviceAssignments[i] = serviceAssignment;
                    }
                }

                // serviceAssignments may be null here, when initializeServices is false.
                var license = new AdmM365License(admSkuInfo, serviceAssignments);
                // Assigned licenses are marked the same way as assigned services.
                if (isSkuAssigned)
                {
                    // Marks the license as held by the user.
                    license.Assigned = true;
                    // An assigned license is reported with modification disabled.
                    license.AssignedModificationEnabled = false;
                }

                // Added whether assigned or not, so the list covers every enabled SKU.
                licenseAssignments.Add(license);
            }

            // Location and sign-in state are returned with modification disabled; last sync time
            // stays null when the attribute is missing.
            var result = new AdmM365AccountProperties(licenseAssignments)
            {
                Location = AdsiHelper.GetAttributeValue<string>(pl, PropertyNameAccountLocation),
                LocationModificationEnabled = false,

                SignInBlocked = AdsiHelper.GetAttributeValue<bool>(pl, PropertyNameSignInBlocked),
                SignInBlockedModificationEnabled = false,

                LastDirSyncTimeUtcInternal = AdsiHelper.GetAttributeValue<DateTime?>(pl, PropertyNameLastDirSyncTime)
            };
            // Convert objectId from byte array to string
            byte[] objectIdBytes = AdsiHelper.GetAttributeValue<byte[]>(pl, PropertyNameObjectId);
            // A missing object ID leaves ObjectId at its default rather than failing.
            if (objectIdBytes != null)
            {
                // The stored bytes go into the Guid constructor and are formatted with the "D"
                // specifier, e.g. xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx, independent of culture.
                result.ObjectId = new Guid(objectIdBytes).ToString("D",
                    CultureInfo.InvariantCulture);
            }
            // Returns the assembled properties.
            return result;
        }

        //=========================================================================
        public static void SetMicrosoft365Properties(IAdmObject admObject,
            IAdmM365AccountProperties properties)
        //=========================================================================
        {
            // Converts the incoming interface implementation to the concrete type before saving.
            AdmM365AccountProperties admAccountProperties = AdmM365AccountProperties.ToAdmM365AccountProperties(properties);
            // The object is used as a property list so the properties can be saved into its cache.
            IAdmPropertyList pl = (IAdmPropertyList) admObject;
            // Saves the converted properties into the object's property list; the true flag is
            // passed through unchanged.
            admAccountProperties.SaveToPropertyList(pl, true);
        }

        //=========================================================================
        public static bool ValidateServices(IAdmObject user, string skuPartNumber,
            IAdmM365Service[] services, out string warning)
        //=========================================================================
        {
            // Assigned first so that early returns leave no stale warning.
            warning = null;

            // Null checks on user and services run before any directory access.
            if (user == null)
                throw new ArgumentNullException("user");
            // services must not be null either.
            if (services == null)
                throw new ArgumentNullException("services");

            // No SKU part number means there is nothing to check, so validation succeeds.
            if (string.IsNullOrEmpty(skuPartNumber))
                return true;

            // The tenant is resolved from the pipelined view, as in GetMicrosoft365Properties.
            IAdmObject pipelinedAdmObject = AdsiHelper.GetPipelined(user);
            // Resolves the tenant associated with the user.
            M365Tenant tenant = M365TenantManager.Instance.GetAssociatedTenant(pipelinedAdmObject);
            // Same error and code 8333 as in GetMicrosoft365Properties.
            if (tenant == null)
            {
                throw new DirectoryComException(Microsoft365Strings.ErrorNoTenantAssociatedWithUser,
                    ComHresult.FromWin32(8333));
            }
            // The tenant's directory object is bound to enumerate its SKUs as IAdmM365Sku.
            IAdmM365Tenant admTenant = (IAdmM365Tenant)AdmObjectBinder.BindToObject(
                tenant.BuildPathForDirectoryObject());
            // The first SKU whose part number matches decides the result.
            foreach (IAdmM365Sku sku in admTenant.Skus)
            {
                // Part numbers are compared ordinal and case-insensitive, so "ENTERPRISEPACK"
                // matches "enterprisepack".
                if (skuPartNumber.Equals(sku.SkuPartNumber, StringComparison.OrdinalIgnoreCase))
                {
                    // The matched SKU's own validation produces both the result and any warning.
                    return sku.ValidateServices(services, out warning);
                }
            }
            // A part number the tenant does not know passes validation with no warning.
            return true;
        }

        //=========================================================================
        public static void ValidateArchiveCompressionLevel(int value, string argumentName)
        //=========================================================================
        {
            // Accepts 1 through 9 inclusive; 0 or 10 throws with the given argument name.
            if (value < 1 || value > 9)
                throw new ArgumentOutOfRangeException(argumentName);
        }

        //=========================================================================
        public static string PrepareUniqueObjectName(string objectName, IAdmObjectReference organizationalUnit, string domainName)
        //=========================================================================
        {
            // Resolves the container DN in which names must be unique.
            var organizationalUnitDn = GetOrganizationalUnitDn(organizationalUnit, domainName);
            // Checks the cn only among direct children of that container, not the whole domain.
            if (!DoesUserExistWithUserName(domainName, objectName, organizationalUnitDn))
            {
	            // The requested name is returned unchanged when it is free.
	            return objectName;
            }

            // Numeric suffixes start at 1.
            var i = 1;
            // Loops until a free name is found, with no upper bound.
            while (true)
            {
	            // Suffixes are appended to the full name, e.g. with "jdoe" and "jdoe1" taken the
	            // result is "jdoe2".
	            var username = $"{objectName}{i}";

	            // Each candidate is searched in the same container.
	            if (!DoesUserExistWithUserName(domainName, username, organizationalUnitDn))
	            {
		            // Returns the first free candidate.
		            return username;
	            }

	            // Moves to the next suffix.
	            i = ++i;
            }
        }

        //=========================================================================
        public static string PrepareUniqueUserPrincipalName(string userLogonName, string domainName)
        //=========================================================================
        {
            // Holds the parsed user and domain parts of the logon name.
            PrincipalCracker principalCracker;

            // Parsing either succeeds, possibly with an empty domain, or throws FormatException.
            try
            {
                // Parses the logon name as given.
                principalCracker = new PrincipalCracker(userLogonName);
                // When parsing succeeds with an empty domain part, domainName is appended directly
                // without adding an "@".
                if (string.IsNullOrEmpty(principalCracker.Domain))
                {
                    // The name is extended and then parsed again.
                    userLogonName += domainName;
                    // Reparsed so that the domain part is available for the suffix loop.
                    principalCracker = new PrincipalCracker(userLogonName);
                }
            }
            catch (FormatException)
            {
                // A name that does not parse, such as a bare "jdoe", becomes "jdoe@" followed by
                // domainName.
                userLogonName = $"{userLogonName}@{domainName}";
                // Reparsed after the "@" and domain are added.
                principalCracker = new PrincipalCracker(userLogonName);
            }

            // UPN uniqueness is checked across the whole domain subtree.
            if (!DoesUserExistWithUserPrincipalName(domainName, userLogonName))
            {
                // The completed logon name is returned when it is free.
                return userLogonName;
            }

            // Numeric suffixes start at 1, as in PrepareUniqueObjectName.
            var i = 1;
            // Loops until a free name is found, with no upper bound.
            while (true)
            {
                // The suffix goes on the user part only, so a taken "jdoe@domain" is followed by
                // "jdoe1@domain".
                var userNameWithPostfix = $"{principalCracker.Username}{i}";
                // The name is rebuilt from the suffixed user part and the parsed domain.
                var newUserLogonName = PrincipalCracker.ToKerberosStyleName(userNameWithPostfix, principalCracker.Domain);
                // Each candidate is searched across the domain.
                if (!DoesUserExistWithUserPrincipalName(domainName, newUserLogonName))
                {
                    // Returns the first free candidate.
                    return newUserLogonName;
                }

                // Moves to the next suffix.
                i = ++i;
            }
        }

        //=========================================================================
        public static string GetTerminalServicesHomeDrive(UserParamsValue userParams)
        //=========================================================================
        {
            // A home drive only makes sense for a network home directory, so local paths yield an
            // empty string.
            if (!UserParamsValue.IsNetworkPath(userParams.HomeDirectory))
            {
                // Empty string means no drive for a non-network path.
                return string.Empty;
            }

            // An explicitly set drive is used unchanged.
            if (!string.IsNullOrEmpty(userParams.HomeDrive))
            {
                // Returns the explicit drive.
                return userParams.HomeDrive;
            }

            // Falls back to "Z:" when a network home directory has no drive set.
            return DefaultTerminalServicesDrive;
        }

        //=========================================================================
        private static string GetOrganizationalUnitDn(IAdmObjectReference organizationalUnit, string domainName)
        //=========================================================================
        {
            // With no container given, the domain's default users container is used.
            if (organizationalUnit == null)
            {
                // Returns the default users container DN.
                return GetDefaultUsersOrganizationalUnitDn(domainName);
            }

            // A DN already present in the reference avoids binding to the directory.
            var organizationalUnitDn = AdmObjectReference.ExtractObjectDN(organizationalUnit);
            // Used as soon as it is not empty.
            if (!string.IsNullOrEmpty(organizationalUnitDn))
            {
                // Returns the extracted DN.
                return organizationalUnitDn;
            }

            // Binds with no properties requested, only to learn the container's DN.
            var organizationalUnitObject = AdmObjectBinder.BindToObject(AdmObjectReference.ToAdmObjectReference(organizationalUnit), null, false, Array.Empty<string>());
            // Returns null if binding gives no object.
            return organizationalUnitObject?.ObjectInfo.DN.ToString();
        }

        //=========================================================================
        private static string GetDefaultUsersOrganizationalUnitDn(string domainName)
        //=========================================================================
        {
	        // Looks up the managed domain to read its default naming context.
	        var managedDomain = ManagedDomainServices.GetManagedDomain(domainName);
	        // The well-known GUID is combined with the domain's default naming context to locate
	        // the users container.
	        var wellKnownGuid = new WellKnownGuid(UsersContainerWellKnownGuid, managedDomain.DefaultNamingContext);
	        // The path uses the Adaxes server type and the domain name as server.
	        var adsPath = new AdsPath(DirectoryServerTypeAdaxes, domainName, wellKnownGuid);

	        // Binding may fail, in which case the fixed fallback below is used.
	        try
	        {
		        // Binds to the container found through the well-known GUID.
		        var usersContainer = AdmObjectBinder.BindToObject(adsPath);
		        // Returns the DN of the bound container.
		        return usersContainer.ObjectInfo.DN.ToString();
	        }
	        catch (Exception)
	        {
		        // Any bind failure falls back to the conventional cn=Users DN under the default
		        // naming context.
		        return $"cn=Users,{managedDomain.DefaultNamingContext}";
	        }
        }

		//=========================================================================
		private static bool DoesUserExistWithUserPrincipalName(string domainName, string userLogonName)
		//=========================================================================
		{
			// Matches on userPrincipalName with the exact logon name as the value.
			var searchCriteria = Criteria.Create("userPrincipalName", new[] { userLogonName }, "*");

			// Search errors with Win32 code 8240 are treated as no match.
			try
			{
				// Searches the whole domain subtree, stops after one hit and loads no properties,
				// so it only tests for existence.
				var result = DirectorySearcherBuilder.Default(new AdsPath(domainName))
					.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
					.SizeLimit(1)
					.DoNotLoadProperties()
					.Criteria(searchCriteria)
					.Build()
					.GetFirstSearchResult();

				// Any result at all means the name is taken.
				return result != null;
			}
			catch(DirectoryComException exception) when (exception.HResult == ComHresult.FromWin32(8240))
			{
				// A DirectoryComException with Win32 code 8240 counts as no match; other errors
				// propagate.
				return false;
			}
		}

        //=========================================================================
        private static bool DoesUserExistWithUserName(string domainName, string objectName, string organizationalUnitDn)
        //=========================================================================
        {
            // Matches on cn with the exact object name as the value.
            var searchCriteria = Criteria.Create("cn", new[] { objectName }, "*");

            // Search errors with Win32 code 8240 are treated as no match.
            try
            {
                // Searches only the container's direct children, stopping after one hit with no
                // properties loaded.
                var result = DirectorySearcherBuilder.Default(new AdsPath(domainName, organizationalUnitDn))
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                    .SizeLimit(1)
                    .DoNotLoadProperties()
                    .Criteria(searchCriteria)
                    .Build()
                    .GetFirstSearchResult();

                // Any result at all means the name is taken.
                return result != null;
            }
            catch (DirectoryComException exception) when (exception.HResult == ComHresult.FromWin32(8240))
            {
                // A DirectoryComException with Win32 code 8240 counts as no match; other errors
                // propagate.
                return false;
            }
        }

		/// <summary>
		/// Used when the configured verification code length is below 1.
		/// </summary>
		private const int DefaultPssVerificationCodeLength = 4;
		/// <summary>
		/// Returned for a network home directory with no drive set.
		/// </summary>
		private const string DefaultTerminalServicesDrive = "Z:";
		/// <summary>
		/// Server type used in the path that binds the users container.
		/// </summary>
		private const string DirectoryServerTypeAdaxes = "Adaxes";
		private const string UsersContainerWellKnownGuid = "a9d1ca15768811d1aded00c04fd8d5cd";

		/// <summary>
		/// These five names are preloaded together by GetMicrosoft365Properties.
		/// </summary>
		private const string PropertyNameAccountLocation = "adm-O365AccountLocation";
		private const string PropertyNameAccountLicenses = "adm-O365AccountLicenses";
		private const string PropertyNameSignInBlocked = "adm-O365AccountBlocked";
		private const string PropertyNameLastDirSyncTime = "adm-O365AccountLastDirSyncTime";
		private const string PropertyNameObjectId = "adm-O365ObjectId";

		/// <summary>
		/// ADSI HRESULTs, written with unchecked so the high-bit values fit into int.
		/// </summary>
		private const int AdsErrorInvalidUserObject = unchecked((int)0x80005002);
		private const int AdsErrorBadParameter = unchecked((int)0x80005008);
		private const int AdsErrorPropertyNotFound = unchecked((int)0x8000500D);

		/// <summary>
		/// Sentinel dates: neverExpiresTime marks "never", and SetAccountExpirationDate recognizes
		/// it to write long.MaxValue.
		/// </summary>
		private static readonly DateTime neverExpiresTime = new DateTime(1970, 1, 1);
		/// <summary>
		/// timeUnspecified marks "no value"; it is returned for zero or unspecified times and is
		/// never written back.
		/// </summary>
		private static readonly DateTime timeUnspecified = new DateTime(1601, 1, 1);
	}
}

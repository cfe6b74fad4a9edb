/*
 * Resolves the account behind a SID to a directory search result and, when that account has a sync
 * partner with its own SID, builds a reduced search result for the partner. Both results are kept
 * and bound to objects only on demand, using a client context made for the user, so GetUser,
 * GetUserSyncPartner and IsInScope act as that user. The IsSameObject overloads treat the user and
 * its sync partner as one identity, matching by SID or by GUID. When no account is found, the
 * user, partner and context stay null and most checks return false.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Provides information about the user, who the access identifier
    /// is issued for.
    /// </summary>
    internal sealed class AccessTokenUserInfo
    {
        readonly AccessToken accessToken;
        readonly Sid userSid;
        readonly ClientContext userClientContext;
        
        /// <summary>
        /// Null when the SID lookup finds no object; the constructor's null test and
        /// IsUserFromManagedDomains both depend on that.
        /// </summary>
        readonly AdmSearchResult user;
        
        // only set if the user is provided from one of the managed forests
        readonly AdmSearchResult userSyncPartner;
        /// <summary>
        /// Set only when the sync partner has a readable objectSid, and userSyncPartner is created
        /// only in that case, so the two fields are null together.
        /// </summary>
        readonly Sid userSyncPartnerSid;

        public AccessTokenUserInfo(Sid userSid, AccessToken accessToken)
        {
            this.userSid = userSid;
            // Must be assigned before CreateUserClientContext runs, because the new ClientContext
            // takes this token.
            this.accessToken = accessToken;

            this.user = InterForestQueries.GetObjectBySid(
                this.userSid,
                new[]{"objectClass", "objectGuid", "objectSid", "sAMAccountName", "userPrincipalName"},
                Directory.DirectoryTypes.OnPremise,
                true,
                true);

            if (user != null)
            {
                // Built first so that every later bind through CreateAdmObject uses the user's own
                // context; the sync partner lookup just below binds with a null context instead.
                this.userClientContext = this.CreateUserClientContext();

                IAdmObject userSyncPartner =
                    AdmObjectBinder.BindToObject(this.user, null, false).GetSyncPartner(false);
                if (userSyncPartner != null)
                {
                    this.userSyncPartnerSid = AdsiHelper.GetSidAttributeValue(userSyncPartner, "objectSid", false);
                    if (this.userSyncPartnerSid != null)
                    {
                        // The partner result is assembled by hand with only objectGuid,
                        // objectClass and objectSid, which is enough for GetObjectGuid in
                        // IsSameObject and for binding later.
                        this.userSyncPartner = new AdmSearchResult(userSyncPartner.ObjectInfo.Path);

                        this.userSyncPartner.Properties.Add(new AdmSearchResultProperty(
                            "objectGuid",
                            ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                            new object[] { userSyncPartner.ObjectInfo.ObjectGuid.ToByteArray() }));

                        AdsiHelper.GetAttributeValues<string>(userSyncPartner, "objectClass", false);
                        this.userSyncPartner.Properties.Add(new AdmSearchResultProperty(
                            "objectClass",
                            ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                            new object[] { AdsiHelper.GetObjectClassName(userSyncPartner) }));

                        this.userSyncPartner.Properties.Add(new AdmSearchResultProperty(
                            "objectSid",
                            ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                            new object[] { this.userSyncPartnerSid.GetBinaryForm() }));
                    }
                }
            }
        }

        public Sid UserSid
        {
            get
            {
                return this.userSid;
            }
        }

        public Sid UserSyncPartnerSid
        {
            get
            {
                return this.userSyncPartnerSid;
            }
        }

        /// <summary>
        /// Returns the user provided if available (from a managed domain), otherwise <c>null</c>.
        /// </summary>
        public IAdmObject GetUser()
        {
            return this.CreateAdmObject(this.user);
        }

        /// <summary>
        /// Returns the user sync parter object if any, otherwise <c>null</c>.
        /// </summary>
        public IAdmObject GetUserSyncPartner()
        {
            return this.CreateAdmObject(this.userSyncPartner);
        }

        /// <summary>
        /// Returns whether the user represented by this instance stored in an AD managed domain, or not.
        /// </summary>
        public bool IsUserFromManagedDomains()
        {
            return this.user != null;
        }

        /// <summary>
        /// Returns whether the user represented by this instance is an internal trustee, or not.
        /// </summary>
        public bool IsUserInternalTrustee()
        {
            return IsInternalTrustee(this.user);
        }

        public bool IsSameObject(IAdmObject admObject)
        {
            // The SID is read through the non-pipelined form of the object; an object without a
            // SID never matches.
            Sid objectSid = AdsiHelper.GetSidAttributeValue(admObject.AsNonPipelined(), "objectSid", false);
            if (objectSid == null)
                return false;

            return this.IsSameObject(objectSid);
        }

        public bool IsSameObject(Guid objectId)
        {
            // GUID matching needs the resolved search result, so an unresolved user never matches
            // here, unlike the SID overload, which still compares userSid.
            if (this.user == null)
                return false;

            if (this.user.GetObjectGuid() == objectId)
                return true;

            if (this.userSyncPartner != null)
            {
                if (this.userSyncPartner.GetObjectGuid() == objectId)
                    return true;
            }

            return false;
        }

        public bool IsSameObject(Sid objectSid)
        {
            // Works even when no directory object was found, since userSid comes straight from the
            // constructor argument.
            if (this.userSid.Equals(objectSid))
                return true;

            if (this.userSyncPartnerSid != null && this.userSyncPartnerSid.Equals(objectSid))
                return true;

            return false;
        }

        public bool IsInScope(Adsi.ActivityScope.ActivityScope scope, ActivityScopeCalculationContext context)
        {
            var user = this.GetUser();
            if (user == null)
                return false;

            // The user is tested first and the sync partner only if the user is out of scope; both
            // are bound with the user's client context.
            if (scope.IsInScope((Adaxes.Interop.Adsi.IAdmTop)user, context))
                return true;

            var syncPartner = this.GetUserSyncPartner();
            if (syncPartner != null && scope.IsInScope((Adaxes.Interop.Adsi.IAdmTop)syncPartner, context))
                return true;

            return false;
        }

        private ClientContext CreateUserClientContext()
        {
            string userDomain = AdsiHelper.GetObjectDomain(this.user.AdsPath);
            string userName = this.user.GetValue<string>("sAMAccountName");
            string principalName;
            // The name is chosen in order: sAMAccountName joined with the domain in Kerberos
            // style, else userPrincipalName, else the object's Name for an internal trustee, else
            // the SID string. For example, an account in a domainless path with no sAMAccountName
            // and no UPN gets its Name, or its SID if the Name is empty.
            if (!String.IsNullOrEmpty(userName))
            {
                principalName = PrincipalCracker.ToKerberosStyleName(userName, userDomain);
            }
            else
            {
                principalName = this.user.GetValue<string>("userPrincipalName");
            }

            if (String.IsNullOrEmpty(principalName))
            {
                if (IsInternalTrustee(this.user))
                    principalName = this.user.Name;

                if (String.IsNullOrEmpty(principalName))
                    principalName = this.userSid.ToString();
            }

            return new ClientContext(
                principalName,
                this.accessToken,
                AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName,
                Adaxes.Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION,
                TimeZoneInfo.Local);
        }

        private IAdmObject CreateAdmObject(AdmSearchResult searchResult)
        {
            if (searchResult == null)
                return null;

            return AdmObjectBinder.BindToObject(searchResult, this.userClientContext, false);
        }

        private static bool IsInternalTrustee(AdmSearchResult searchResult)
        {
            if (searchResult == null)
                return false;

            // An object whose ADS path yields no domain is treated as an internal trustee.
            return String.IsNullOrEmpty(AdsiHelper.GetObjectDomain(searchResult.AdsPath));
        }
    }
}

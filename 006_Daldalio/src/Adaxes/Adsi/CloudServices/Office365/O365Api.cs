using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents a common interface to Office 365 tenant.
    /// </summary>
    internal abstract class O365Api : IO365Api, IDisposable
    {
        /// <summary>
        /// Fallback limit for cn, used when the schema gives no upper bound or cannot be read.
        /// </summary>
        private const int MaxCNAttrLength = 64;

        private ITracer tracer;

        /// <summary>
        /// Services listed here are reported to derived classes as ones to ignore. Case is not
        /// significant.
        /// </summary>
        private static HashSet<string> ignoredServices =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "EXCHANGE_S_FOUNDATION"
            };


        /// <summary>
        /// Retrieves information about an user account specified by its MicrosoftOnline ID.
        /// Returns null if there is no account with the <paramref name="objectId"/>.
        /// </summary>
        /// <returns>Information about an user account specified by its MicrosoftOnline ID.
        /// Null if there is no account with the <paramref name="objectId"/>.</returns>
        public abstract O365AccountInfo GetUserAccountByObjectId(Guid objectId);

        /// <summary>
        /// Retrieves information about an user account specified by its userPrincipalName.
        /// Returns null if there is no account with the <paramref name="userPrincipalName"/>.
        /// </summary>
        /// <returns>nformation about an user account specified by its userPrincipalName.
        /// Null if there is no account with the <paramref name="userPrincipalName"/>.</returns>
        public abstract O365AccountInfo GetUserAccountByUpn(string userPrincipalName);

        /// <summary>
        /// Retrieves information about an user account specified by its Email.
        /// Returns null if there is no account with the <paramref name="email"/>.
        /// </summary>
        /// <returns>Information about an user account specified by its Email.
        /// Null if there is no account with the <paramref name="email"/>.</returns>
        public abstract O365AccountInfo GetUserAccountByEmail(string email);

        /// <summary>
        /// Creates a new user O365 account.
        /// </summary>        
        /// <param name="properties">Account properties</param>
        /// <returns>Known user account information (object ID and temporary password, if it's set)</returns>
        public abstract NewO365UserAccountInfo CreateUserAccount(CreateO365UserAccountProperties properties);

        /// <summary>
        /// Updates user account information.
        /// </summary>        
        public abstract void UpdateUserAccount(Guid objectId, UpdateO365UserAccountProperties properties);

        /// <summary>
        /// Set new user password.
        /// </summary>
        public abstract void SetUserAccountPassword(Guid objectId, string newPassword);

        /// <summary>
        /// Apply license modifications to user account
        /// </summary>
        public abstract void SetUserAccountLicenses(Guid objectId, IList<O365LicenseAssignmentModification> licenseModifications);

        /// <summary>
        /// Gets information about the associated tenant.
        /// </summary>
        /// <returns>Information about the associated tenant</returns>
        public abstract O365Tenant GetTenantInfo();
        
        /// <summary>
        /// Checks if user has management rights to manage an O365 tenant
        /// </summary>
        public abstract bool DoesUserAccountHasManagementRights(string userPrincipalName);

        /// <summary>
        /// Initializes an instance of the O365Api object with a tracer that should be used
        /// while accessing the back end.
        /// </summary>
        protected O365Api(ITracer tracer)
        {
            this.tracer = tracer;
        }

        #region IDisposable members

        /// <summary>
        /// Calls the virtual overload only; there is no finalizer.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion

        protected ITracer Tracer
        {
            get { return tracer; }
        }

        protected virtual void Dispose(bool disposing) { }

        protected static bool ShouldServiceBeIgnored(string serviceName)
        {            
            ExceptionHelper.ThrowIfNullOrEmpty(serviceName, "serviceName");
            return ignoredServices.Contains(serviceName);
        }

        /// <summary>
        /// Truncates the display name to the cn length limit so it can be used as a cn. Example:
        /// with a limit of 64, a 70-character name keeps its first 64 characters. A null name
        /// throws.
        /// </summary>
        protected static string GetTenantNameSafe(string o365DisplayName)
        {
            string tenantName = o365DisplayName;
            int cnLength = GetCNMaxLength();
            if (tenantName.Length > cnLength)
            {
                return tenantName.Substring(0, cnLength);
            }

            return tenantName;
        }

        /// <summary>
        /// Gets a maximum allowed length of "cn" attribute
        /// </summary>
        private static int GetCNMaxLength()
        {
            // Any failure reaching the schema falls back to 64 rather than failing the caller.
            try
            {
                var serverInfo = Directory.ServerInfoFactory.GetServerInfo(BackendInfo.Current.Server);
                NtdsAttributeType cnAttrType = serverInfo.Schema.GetAttributeType("cn");
                if (!cnAttrType.RangeUpper.HasValue)
                {
                    return MaxCNAttrLength;
                }

                return cnAttrType.RangeUpper.Value;
            }
            catch (Exception)
            {
                return MaxCNAttrLength;
            }
        }
    }
}

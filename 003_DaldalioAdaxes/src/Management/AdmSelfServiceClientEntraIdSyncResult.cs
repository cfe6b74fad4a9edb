/*
 * Records the result of one Entra ID sync of a self-service client for one domain. Type and
 * DomainName are fixed when the object is built, while the other values are filled in afterwards.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Management
{
    [Serializable]
    public class AdmSelfServiceClientEntraIdSyncResult : IAdmSelfServiceClientEntraIdSyncResult
    {
        public AdmSelfServiceClientEntraIdSyncResult(ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, string domainName)
        {
            Type = type;
            DomainName = domainName;
        }

        public ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type { get; }

        public string DomainName { get; }

        /// <summary>
        /// Defaults to the UTC time at construction, not the time Success or Error is set.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.UtcNow;

        public string PolicyId { get; set; }

        public bool Success { get; set; }

        public string Error { get; set; }
    }
}

/*
 * Holds the data of one password self-service enrollment session: its id, the enrollment
 * parameters, the directory object, two flags and an expiry time in UTC. The constructor sets
 * every value once and the getters only read the fields back, so an instance cannot change after
 * it is built.
 */
using System;

using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
    public class PssEnrollmentSessionInfo
    {
        private readonly Guid id;
        private readonly PssUserEnrollmentParams enrollmentParameters;
        private readonly DirectoryObjectDto directoryObject;
        private readonly bool isDisenrollRequired;
        private readonly bool skipVerifyCodePropertyValueVerification;
        private readonly DateTime expiresAtUtc;

        public PssEnrollmentSessionInfo(
            Guid id,
            PssUserEnrollmentParams enrollmentParameters,
            DirectoryObjectDto directoryObject,
            bool isDisenrollRequired,
            bool skipVerifyCodePropertyValueVerification,
            DateTime expiresAtUtc)
        {
            // Only the two reference arguments are checked, so those getters never return null.
            // The id, flags and expiry are value types and are stored as given, including
            // Guid.Empty or any date.
            if (enrollmentParameters == null)
                throw new ArgumentNullException(nameof(enrollmentParameters));
            if (directoryObject == null)
                throw new ArgumentNullException(nameof(directoryObject));

            this.id = id;
            this.enrollmentParameters = enrollmentParameters;
            this.directoryObject = directoryObject;
            this.isDisenrollRequired = isDisenrollRequired;
            this.skipVerifyCodePropertyValueVerification = skipVerifyCodePropertyValueVerification;
            this.expiresAtUtc = expiresAtUtc;
        }

        public Guid Id => this.id;

        public PssUserEnrollmentParams EnrollmentParameters => this.enrollmentParameters;

        public DirectoryObjectDto DirectoryObject => this.directoryObject;

        public bool IsDisenrollRequired => this.isDisenrollRequired;

        public bool SkipVerifyCodePropertyValueVerification
            => this.skipVerifyCodePropertyValueVerification;

        public DateTime ExpiresAtUtc => this.expiresAtUtc;
    }
}

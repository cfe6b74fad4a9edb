using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    /// <summary>
    /// Full license details, written with discriminator "details".
    /// </summary>
    public class LicensingDetailsDto : LicensingDetailsBaseDto
    {
        public const string Type = "details";
        /// <summary>
        /// Unique identifier of the license assigned by Daldalio.
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// Date when the license was issued (UTC)
        /// </summary>
        public DateTime? IssueDate { get; set; }

        /// <summary>
        /// Name of the product.
        /// </summary>
        public string? IssuedFor { get; set; }

        /// <summary>
        /// Name of the legal entity to which the software product is issued.
        /// </summary>
        public string? Owner { get; set; }

        /// <summary>
        /// The name of the company to which the software product is issued.
        /// </summary>
        public string? Company { get; set; }

        /// <summary>
        /// Contact email for the owner of the product..
        /// </summary>
        public string? Email { get; set; }

        /// <summary>
        /// The number of users that can be served by the Adaxes software product.
        /// </summary>
        public int NumOfUsers { get; set; }

        /// <summary>
        /// Expiration date of the license (UTC)
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Expiration date of upgrade protection (UTC).<br/>
        /// Indicates the date until which free upgrade of the Adaxes software to a a higher version is available.
        /// </summary>
        public DateTime? UpgradeProtectionEndDate { get; set; }

        /// <summary>
        /// Additional text information on the license.
        /// </summary>
        public string? Note { get; set; }
    }
}

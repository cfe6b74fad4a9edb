namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
	/// <summary>
	/// Uses the same discriminator text as LicensingDetailsProcessingDto but under a different
	/// base, so the two do not collide.
	/// </summary>
	public class LicensingStatusProcessingDto : LicensingStatusDto
	{
		public const string Type = "processing";

        /// <summary>
        /// Is currently processing evaluation license?
        /// </summary>
        public bool Evaluation { get; set; }
	}
}

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    /// <summary>
    /// Evaluation status, discriminator "evaluation".
    /// </summary>
    public class LicensingStatusEvaluationDto : LicensingStatusDto
    {
        public const string Type = "evaluation";

        /// <summary>
        /// Total number of evaluation days. Constant.
        /// </summary>
        public int DaysTotal { get; set; }

        /// <summary>
        /// Number of the present evaluation day.
        /// </summary>
        public int DaysLeft { get; set; }
    }
}

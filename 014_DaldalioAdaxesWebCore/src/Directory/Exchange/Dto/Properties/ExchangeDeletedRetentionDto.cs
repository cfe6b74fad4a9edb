namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// How long a mailbox keeps deleted items.
    /// </summary>
    public class ExchangeDeletedRetentionDto
    {
        public bool? UseDatabaseDefaults { get; set; }

        /// <summary>
        /// Days to keep deleted items; -1 when not shown.
        /// </summary>
        public int? RetainFor { get; set; }

        public bool? RetainUntilBackup { get; set; }
    }
}

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Parameters for enabling an archive: the database key in its string form, or empty for the
    /// default database.
    /// </summary>
    public class ExchangeMailboxFeatureArchiveEnableParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public string Database { get; set; }
    }
}

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
/// <summary>Represents parameters required to create an Exchange Mailbox Archive.</summary>
public class ExchangeMailboxArchiveFeatureEnableParameters
    {
        /// <summary>
        /// Null here is meaningful: it selects the primary mailbox database rather than meaning an
        /// unset value.
        /// </summary>
        private string database;

/// <summary>Gets or sets the name of the database to host the archive.</summary>
/// <remarks>
/// If value is <see langword="null" /> - the archive will be placed in the same database with the primary mailbox.
/// </remarks>
public string Database
        {
            get {
                return database;
            }
            set {
                database = value;
            }
        }
    }
}

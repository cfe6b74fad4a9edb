/*
 * Five on/off unified messaging options of a mailbox, carried in
 * ExchangeMailboxFeatureUmParamsDto.Options.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    public class ExchangeMailboxFeatureUmOptions
    {
        /// <summary>
        /// These are non-nullable, so an option left out of a request body reads as false.
        /// </summary>
        public bool AutoSpeechRecognition { get; set; }

        public bool CallsFromNonUsers { get; set; }

        public bool Fax { get; set; }

        public bool AnonymousCanLeaveMessages { get; set; }

        public bool CallAnsweringRules { get; set; }
    }
}

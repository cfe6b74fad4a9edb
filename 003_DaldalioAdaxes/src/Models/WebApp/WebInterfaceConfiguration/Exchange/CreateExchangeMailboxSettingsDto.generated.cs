/*
 * Carries two option objects, one for the string alias field and one for mailbox database choice;
 * both start null and have no behavior.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class CreateExchangeMailboxSettingsDto {
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.FieldOptionsDto<string> Alias { get; set; }
        public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.MailboxDBOptionsDto MailboxDb { get; set; }
    }
}

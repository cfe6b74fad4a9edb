/*
 * Pairs a bool AllTypes with an array of ConvertMailboxType values; nothing ties them together,
 * and the array is null until assigned.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ConvertMailboxSettingsDto {
        public bool AllTypes { get; set; }
        public Daldalio.Adaxes.Models.Directory.Exchange.ConvertMailboxType[] SpecificTypes { get; set; }
    }
}

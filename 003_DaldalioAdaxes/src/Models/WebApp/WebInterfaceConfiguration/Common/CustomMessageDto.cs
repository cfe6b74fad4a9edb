/*
 * Holds message text together with a flag that says whether the message is enabled.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
    public class CustomMessageDto
    {
        public bool Enabled { get; set; }
        public string Text { get; set; }
    }
}

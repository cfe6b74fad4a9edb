/*
 * Whether SMS sending is configured, and the longest allowed message length.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;

public class SmsSettingsDto
{
    public bool Enabled;
    public int MessageMaxLength;
}

/*
 * Whether MAPI rich text format is never used, always used, or follows default settings.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public enum UseMapiRichTextFormatType
    {
        Never,
        Always,
        UseDefaultSettings,
    }
}

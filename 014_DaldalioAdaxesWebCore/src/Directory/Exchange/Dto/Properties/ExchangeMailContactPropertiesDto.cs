namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Exchange properties of a mail-enabled contact or user. When written back, a null member
    /// is left unchanged.
    /// </summary>
    public class ExchangeMailContactPropertiesDto
    {
        public string ExternalEmailAddress { get; set; }

        public UseMapiRichTextFormatType? UseMapiRichTextFormat { get; set; }
    }
}

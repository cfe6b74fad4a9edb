namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Calendar permissions of a mailbox: the trustees and, for each, its access right.
    /// </summary>
    public class ExchangeCalendarAccessValueDto
    {
        public ExchangeObjectReferenceDto[] Objects { get; set; }

        public ExchangeObjectRefWithValueDto<ExchangeCalendarRight>[] Rights { get; set; }
    }
}

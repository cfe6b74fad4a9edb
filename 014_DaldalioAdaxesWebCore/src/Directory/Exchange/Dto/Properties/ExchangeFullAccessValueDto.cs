namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Trustees with full access to a mailbox, whether inherited rights are included, and the
    /// auto-mapping of each trustee (null when it was not asked for).
    /// </summary>
    public class ExchangeFullAccessValueDto
    {
        public ExchangeObjectReferenceDto[] Objects { get; set; }

        public bool IncludeInherited { get; set; }

        public ExchangeObjectRefWithValueDto<bool>[] Automapping { get; set; }
    }
}

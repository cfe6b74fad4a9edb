namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// A value read from Exchange together with the warnings Exchange gave while reading it.
    /// </summary>
    public class ExchangePropertiesResultDto<T>
    {
        public T Value { get; set; }

        public string[] Warnings { get; set; }

        public GetExchangePropertiesStatus Status { get; set; }
    }
}

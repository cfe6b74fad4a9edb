namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// A value given for one recipient of a list. ObjectRef is the recipient's position in the
    /// list's Objects (an int) or the <see cref="ExchangeObjectReferenceDto"/> itself.
    /// </summary>
    public class ExchangeObjectRefWithValueDto<T>
    {
        public object ObjectRef { get; set; }

        public T Value { get; set; }
    }
}

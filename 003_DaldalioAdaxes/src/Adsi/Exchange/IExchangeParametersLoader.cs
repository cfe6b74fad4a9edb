/*
 * Loads Exchange mail parameters, limited to the part chosen by the mode.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    public interface IExchangeParametersLoader
    {
        AdmExchangeMailParameters FetchParameters( GetExchangeParameterMode mode );
    }
}

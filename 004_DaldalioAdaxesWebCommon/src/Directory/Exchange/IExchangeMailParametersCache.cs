using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Provides access to the Exchange mail settings storage.
    /// </summary>
    public interface IExchangeMailParametersCache
    {
        /// <summary>
        /// Adds exchange mail parameters
        /// </summary>
        /// <param name="value">Value to add</param>
        /// <returns>Exchange mail parameters key</returns>
        string Add(IAdmExchangeMailParameters value);

        /// <summary>
        /// Try to get exchange mail parameters by key
        /// </summary>
        /// <param name="key">A key</param>
        /// <param name="value">Exchange mail parameters, contains 'null' if there are no value</param>
        /// <returns>'True' if parameters exist, 'False' - otherwise</returns>
        bool TryGetValue(string key, out IAdmExchangeMailParameters value);

        /// <summary>
        /// Removes parameters by key.
        /// </summary>
        bool Remove(string key);
    }
}

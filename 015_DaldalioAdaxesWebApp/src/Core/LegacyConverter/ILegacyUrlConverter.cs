using System.Collections.Specialized;
using Daldalio.Adaxes.Web.App.Core.Controllers;

namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// A service that converts old-style urls into state.
    /// </summary>
    public interface ILegacyUrlConverter
    {
        /// <summary>
        /// Converts url request into app state.
        /// </summary>
        /// <param name="page">Page name from url</param>
        /// <param name="parameters">Url parameters</param>
        /// <returns>Default state which represent the url or StateData.DefaultState if page have unknown name</returns>
        StateData ConvertToState(string page, NameValueCollection parameters);
    }
}

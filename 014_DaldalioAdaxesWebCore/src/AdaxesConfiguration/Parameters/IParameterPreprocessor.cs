using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
    /// <summary>
    /// Provides methods for processing parameters.
    /// </summary>
    public interface IParameterPreprocessor
    {
        /// <summary>
        /// Adjusts parameters before they are used.
        /// </summary>
        /// <param name="values">The parameter values.</param>
        /// <returns>
        /// The same or modified parameters.
        /// </returns>
        ParameterValueDtoBase[]? Preprocess(ParameterValueDtoBase[]? values);
    }
}

/*
 * Converts between interop IAdmParameter objects and web-layer values: a whole parameter becomes a
 * ParameterInfo, and single values convert in both directions. Every call takes valueRefsAllowed,
 * so whether value references are allowed is decided separately for each conversion.
 */
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.ValueReferences;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    public interface IParameterConvert
    {
        ParameterInfo FromRawParameter(
            IAdmParameter rawParameter,
            bool valueRefsAllowed);

        object FromRawParameterValue(
            object rawValue,
            IAdmParameter admParameter,
            bool valueRefsAllowed);

        object ToRawParameterValue(
            object value,
            IAdmParameter admParameter,
            bool valueRefsAllowed);
    }
}

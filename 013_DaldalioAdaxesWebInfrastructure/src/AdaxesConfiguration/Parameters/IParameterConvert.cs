/*
 * Converts service parameters and their values for the web layer. FromRawParameter builds a
 * parameter description DTO. The two value methods convert in each direction, taking the raw
 * parameter for context and the valueRefsAllowed flag.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters
{
	public interface IParameterConvert
	{
        ParameterInfoDtoBase FromRawParameter(IAdmParameter rawParameter, bool valueRefsAllowed);

        object FromRawParameterValue(object rawValue, IAdmParameter admParameter, bool valueRefsAllowed);

        object ToRawParameterValue(object value, IAdmParameter admParameter, bool valueRefsAllowed);
    }
}

/*
 * Converts custom command parameter values, identified by parameter ID, from raw form to a value
 * DTO and from a web value back to raw form.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.CustomCommands
{
	public interface ICustomCommandParameterValueConvert
	{
        Models.Parameters.ParameterValueDtoBase ConvertFromRaw(string parameterId, object rawValue);

		object ConvertToRaw(string parameterId, object value);
	}
}

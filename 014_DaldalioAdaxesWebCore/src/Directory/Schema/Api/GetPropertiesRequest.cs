/*
 * Requests the list of property DTOs, optionally narrowed by the filter parameters in Filter.
 */
using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetPropertiesRequest :
		IRequest<IList<PropertyDto>>
	{
		public PropertiesFilterParamsDto Filter { get; set; }
	}
}

/*
 * Carries a property filter and an IgnoreFriendlyNames flag for a query that returns a list of
 * PropertyDisplayNameDto.
 */
using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	/// <summary>
	/// Returns display names of properties.
	/// </summary>
	public class GetPropertyDisplayNamesRequest
		: IRequest<IList<PropertyDisplayNameDto>>
	{
		public PropertiesFilterParamsDto Filter { get; set; }

		public bool IgnoreFriendlyNames { get; set; }
	}
}

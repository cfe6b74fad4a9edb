using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	/// <summary>
	/// Request returning default initial displayed properties for an attribute view,
	/// which returned by some specific API methods, but can be requested with this request afterwards.
	/// This request does not allow any parameters.
	/// </summary>
	public class GetInitialPropertiesRequest
		: IRequest<IList<PropertyDto>>
	{
	}
}

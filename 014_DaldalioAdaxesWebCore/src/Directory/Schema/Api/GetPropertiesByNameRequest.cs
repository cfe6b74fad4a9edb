/*
 * Defines requests for properties by name: a generic base holds the required Names array, and each
 * subclass fixes the element type of the returned list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetPropertiesByNameRequest
		: GetPropertiesByNameRequestBase<PropertyDto>
	{
	}

	public abstract class GetPropertiesByNameRequestBase<T>
		: IRequest<IList<T>>
	{
		[Required]
		public string[] Names { get; set; }
	}
}

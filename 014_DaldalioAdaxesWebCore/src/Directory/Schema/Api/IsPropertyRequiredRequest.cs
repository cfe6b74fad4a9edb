using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class IsPropertyRequiredRequest : IRequest<bool>
	{
		/// <summary>
		/// Name of the property to check.
		/// </summary>
		[Required]
		public string Property { get; set; }

		/// <summary>
		/// Object types to check the property against.
		/// </summary>
		public string[] ObjectTypes { get; set; }

		/// <summary>
		/// Determines whether is required or optional.
		/// </summary>
		public bool RequiredForAllTypes { get; set; }
	}
}

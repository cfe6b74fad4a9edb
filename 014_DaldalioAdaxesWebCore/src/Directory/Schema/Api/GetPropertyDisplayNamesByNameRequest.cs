/*
 * Requests display names for the inherited Names, with a friendly-name flag.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetPropertyDisplayNamesByNameRequest
		: GetPropertiesByNameRequestBase<Dto.PropertyDisplayNameDto>
	{
		public bool IgnoreFriendlyNames { get; set; }
	}
}

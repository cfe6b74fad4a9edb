/*
 * Plain data shape for a date-time value reference: a property, an optional format and an optional
 * date modifier, used by both the parse and the format requests.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto
{
	public class DateTimeValueReferenceDto
	{
		public DateTimeValueReferenceDto()
		{
		}

		public string Property { get; set; }

		public string Format { get; set; }

		public DateValueReferenceModifierDto Modifier { get; set; }
	}
}

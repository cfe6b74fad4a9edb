/*
 * A generic field value paired with a hidden flag that may be null.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class FieldOptionsBaseDto<T>
	{
		public T Value { get; set; }
		public bool? Hidden { get; set; }
	}
}

/*
 * Adds a non-nullable enabled switch to the generic field options.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class FieldOptionsDto<T> : FieldOptionsBaseDto<T>
	{
		public bool Enabled { get; set; }
	}
}

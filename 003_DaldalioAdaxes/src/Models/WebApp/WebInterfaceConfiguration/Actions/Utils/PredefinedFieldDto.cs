/*
 * A property name paired with the directory values that are preset for it in a form.
 */
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils
{
	public class PredefinedFieldDto
	{
		public string PropertyName { get; set; }

		public DirectoryValueDto[] Values { get; set; }
	}
}

/*
 * Builds a control that displays a value, using a view context and configuration parameters.
 */
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public interface IValueViewerAdapter
	{
		WebControl CreateViewer(
			ValueViewContext context,
			object value,
			KeyValueConfigurationCollection configParameters
			);
	}
}

/*
 * Builds a client control descriptor bound to the control's own element by ClientID; validation,
 * the client type name and property values all come from the base builder, in that order.
 */
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Core
{
	class ScriptControlDescriptorBuilder : ScriptDescriptorBuilder
	{
		private ScriptControlDescriptorBuilder(Control control) :
			base(control)
		{}

		public static ScriptControlDescriptorBuilder CreateScriptDescriptorBuilder(Control control)
		{
			return new ScriptControlDescriptorBuilder(control);
		}

		public ScriptControlDescriptor BuildScriptDescriptor()
		{
			EnsureControlIsValid();
			
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor(
				GetClientComponentType(), Control.ClientID);

			RenderDescriptorAttributes(descriptor);

			return descriptor;
		}
	}
}

/*
 * Builds a client component descriptor with no target element: its ID is the control's ClientID,
 * and its type name and properties come from the base builder's attribute lookup.
 */
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Core
{
	class ScriptComponentDescriptorBuilder : ScriptDescriptorBuilder
	{
		public ScriptComponentDescriptorBuilder(Control control) :
			base(control)
		{}

		public static ScriptComponentDescriptorBuilder CreateScriptDescriptorBuilder(Control control)
		{
			return new ScriptComponentDescriptorBuilder(control);
		}

		public ScriptComponentDescriptor BuildScriptDescriptor()
		{
			// Throws before any descriptor exists if a required property is unset.
			EnsureControlIsValid();
			
			ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor(
				GetClientComponentType());

			descriptor.ID = Control.ClientID;

			RenderDescriptorAttributes(descriptor);

			return descriptor;
		}
	}
}

/*
 * Builds the client behavior descriptor for an extender: the client type name and property values
 * come from the extender's own attributes and properties, while the behavior is attached to the
 * target control's ClientID.
 */
using System;
using System.Web.UI;
using System.ComponentModel.Design;
using Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Core
{
	class ScriptBehaviorDescriptorBuilder : ScriptDescriptorBuilder
	{
		private Control targetControl;

		private ScriptBehaviorDescriptorBuilder(Control targetControl, Control extender) :
			base(extender)
		{
			if(targetControl == null)
			{
				throw new ArgumentNullException("targetControl");
			}

			this.targetControl = targetControl;
		}

		public static ScriptBehaviorDescriptorBuilder CreateScriptDescriptorBuilder(Control targetControl,
			Control extender)
		{
			// Checked here so a null extender is reported under its own parameter name rather than
			// by the base constructor.
			if(extender == null)
			{
				throw new ArgumentNullException("extender");
			}
		
			return new ScriptBehaviorDescriptorBuilder(targetControl, extender);
		}

		public ScriptBehaviorDescriptor BuildScriptDescriptor()
		{
			EnsureControlIsValid();
			
			ScriptBehaviorDescriptor descriptor = new ScriptBehaviorDescriptor(
				GetClientComponentType(), targetControl.ClientID);

			RenderDescriptorAttributes(descriptor);

			return descriptor;
		}	
	}
}

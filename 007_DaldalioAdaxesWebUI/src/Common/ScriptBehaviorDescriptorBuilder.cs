using System;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Used at runtime to create <see cref="ScriptBehaviorDescriptor"/> object.
    /// </summary>
    /// <remarks>
    /// The <c>ScriptBehaviorDescriptorBuilder</c> class enables you to create a <see cref="ScriptBehaviorDescriptor"/> object 
    /// that describes a server control at runtime to client script.
    /// </remarks>
    internal class ScriptBehaviorDescriptorBuilder : ScriptDescriptorBuilder
    {
        private Control targetControl;

        /// <summary>
        /// The descriptor's properties come from the extender, while the target element is
        /// targetControl.
        /// </summary>
        private ScriptBehaviorDescriptorBuilder(Control targetControl, Control extender) : base(extender)
        {
            if (targetControl == null)
                throw new ArgumentNullException("targetControl");

            this.targetControl = targetControl;
        }

        /// <summary> Static method for create new instance of <see cref="ScriptBehaviorDescriptorBuilder"/>. </summary>
        /// <returns>New instance of <see cref="ScriptBehaviorDescriptorBuilder"/> class.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="extender"/> is null.</exception>
        public static ScriptBehaviorDescriptorBuilder CreateScriptDescriptorBuilder(Control targetControl, Control extender)
        {
            // extender is checked here, and the constructor checks targetControl.
            if (extender == null)
                throw new ArgumentNullException("extender");

            return new ScriptBehaviorDescriptorBuilder(targetControl, extender);
        }

        /// <summary> Build <see cref="ScriptBehaviorDescriptor"/>. </summary>
        /// <exception cref="InvalidOperationException"> Required control property not specified. </exception>
        /// <returns>The newly constructed <see cref="ScriptBehaviorDescriptor"/>.</returns>
        public ScriptBehaviorDescriptor BuildScriptDescriptor()
        {
            // Validation runs first, so a missing required property throws before any descriptor
            // is created.
            this.EnsureControlIsValid();

            ScriptBehaviorDescriptor descriptor =
                new ScriptBehaviorDescriptor(GetClientComponentType(), targetControl.ClientID);

            this.RenderDescriptorAttributes(descriptor);
            return descriptor;
        }
    }
}

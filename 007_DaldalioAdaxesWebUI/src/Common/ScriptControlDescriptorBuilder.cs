using System;
using System.Web.UI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Used at runtime to create <see cref="ScriptControlDescriptor"/> object.
    /// </summary>
    /// <remarks>
    /// The <c>ScriptControlDescriptorBuilder</c> class enables you to create a <see cref="ScriptControlDescriptor"/> object 
    /// that describes a server control at runtime to client script.
    /// </remarks>
    internal class ScriptControlDescriptorBuilder : ScriptDescriptorBuilder
    {
        /// <summary>
        /// Private, so instances are made only through CreateScriptDescriptorBuilder. A null
        /// control is rejected by the base constructor.
        /// </summary>
        private ScriptControlDescriptorBuilder(Control control) : base(control)
        { }

        /// <summary> Static method for create new instance of <see cref="ScriptControlDescriptorBuilder"/>. </summary>
        /// <returns>New instance of <see cref="ScriptControlDescriptorBuilder"/> class.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="control"/> is null.</exception>
        public static ScriptControlDescriptorBuilder CreateScriptDescriptorBuilder(Control control)
        {
            return new ScriptControlDescriptorBuilder(control);
        }

        /// <summary> Build <see cref="ScriptControlDescriptor"/>. </summary>
        /// <exception cref="InvalidOperationException"> Required control property not specified. </exception>
        /// <returns>The newly constructed <see cref="ScriptControlDescriptor"/>.</returns>
        public ScriptControlDescriptor BuildScriptDescriptor()
        {
            EnsureControlIsValid();

            // The control's ClientID is used as the DOM element ID that the client control
            // attaches to.
            ScriptControlDescriptor descriptor =
                new ScriptControlDescriptor(GetClientComponentType(), Control.ClientID);

            RenderDescriptorAttributes(descriptor);
            return descriptor;
        }
    }
}

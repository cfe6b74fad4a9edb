using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Used at runtime to create <see cref="ScriptComponentDescriptor"/> object.
    /// </summary>
    /// <remarks>
    /// The <c>ScriptComponentDescriptorBuilder</c> class enables you to create a <see cref="ScriptComponentDescriptor"/> object 
    /// that describes a server control at runtime to client script.
    /// </remarks>
    internal class ScriptComponentDescriptorBuilder : ScriptDescriptorBuilder
    {
        /// <summary>
        /// A null control is rejected by the base constructor.
        /// </summary>
        public ScriptComponentDescriptorBuilder(Control control) : base(control)
        { }

        /// <summary> Static method for create new instance of <see cref="ScriptComponentDescriptorBuilder"/>. </summary>
        /// <returns>New instance of <see cref="ScriptComponentDescriptorBuilder"/> class.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="control"/> is null.</exception>
        public static ScriptComponentDescriptorBuilder CreateScriptDescriptorBuilder(Control control)
        {
            return new ScriptComponentDescriptorBuilder(control);
        }

        /// <summary> Build <see cref="ScriptComponentDescriptor"/>. </summary>
        /// <exception cref="InvalidOperationException"> Required control property not specified. </exception>
        /// <returns>The newly constructed <see cref="ScriptComponentDescriptor"/>.</returns>
        public ScriptComponentDescriptor BuildScriptDescriptor()
        {
            // Components have no element, so the client ID is set as the component ID instead of
            // being passed to the constructor.
            EnsureControlIsValid();

            ScriptComponentDescriptor descriptor =
                new ScriptComponentDescriptor(GetClientComponentType());

            // The ID is set before the properties are rendered, and the descriptor uses it to
            // register the component on the client.
            descriptor.ID = Control.ClientID;
            RenderDescriptorAttributes(descriptor);
            return descriptor;
        }
    }
}

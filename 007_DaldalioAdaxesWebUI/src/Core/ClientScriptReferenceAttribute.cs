namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;

    /// <summary>
    /// Represents a client script or script resource reference that will be emitted to the page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ClientScriptReferenceAttribute : Attribute
    {
        /// <summary>
        /// Only one of resourceName and scriptFilePath is expected to be set, because each one
        /// names a different kind of script reference.
        /// </summary>
        private string resourceName;
        /// <summary>
        /// Defaults to 0; scripts are emitted to the page in the order given by this value.
        /// </summary>
        private int loadOrder;
        private string scriptFilePath;

        /// <summary>
        /// Gets or sets the order in which the script or script reference will be emitted to the page.
        /// </summary>
        /// <remarks>
        /// This property determines the order in which the scripts are loaded on the client. 
        /// </remarks>
        public int LoadOrder
        {
            get { return loadOrder; }
            set { loadOrder = value; }
        }

        /// <summary>
        /// Gets or sets the name of the embedded script resource.
        /// </summary>
        /// <remarks>
        /// This property must be settable since we can never discern at compile time the type of script reference it is 
        /// (<see cref="ScriptFilePath"/> or <see cref="ResourceName"/>).
        /// </remarks>
        public string ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }

        /// <summary>
        /// Gets or sets the file path of a script file.
        /// </summary>
        /// <remarks>
        /// This property must be settable since we can never discern at compile time the type of script reference it is 
        /// (<see cref="ScriptFilePath"/> or <see cref="ResourceName"/>).
        /// </remarks>
        public string ScriptFilePath
        {
            get { return scriptFilePath; }
            set { scriptFilePath = value; }
        }
    }
}

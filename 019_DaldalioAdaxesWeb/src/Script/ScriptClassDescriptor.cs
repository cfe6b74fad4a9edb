using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents the description of script object to create.
    /// </summary>
    public class ScriptClassDescriptor
    {
        private readonly string scriptType;
        private Dictionary<string, object> initParams;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptClassDescriptor"/> class.
        /// </summary>
        /// <param name="scriptType">The type of script object to create.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="scriptType"/> is <b>null</b> reference.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="scriptType"/> is empty string.</exception>
        public ScriptClassDescriptor(string scriptType)
        {
            // The argument name passed here is "type", so the exception names "type" instead of
            // "scriptType".
            ExceptionHelper.ThrowIfNullOrEmpty(scriptType, "type");
            this.scriptType = scriptType;
        }

        /// <summary>
        /// Gets the name of script type to create.
        /// </summary>
        /// <value>The name of script object's type to create.</value>
        /// <remarks>Readonly.</remarks>
        public string ScriptType
        {
            get { return scriptType; }
        }

        /// <summary>
        /// Gets the parameters of constructor to use for creation script object.
        /// </summary>
        /// <value>The dictionary of parameter names and values of script object to create. Created on first access.</value>
        public Dictionary<string, object> InitParams
        {
            get
            {
                // Created lazily, so a descriptor with no parameters does not allocate a
                // dictionary until InitParams is first read.
                if (initParams == null)
                {
                    initParams = new Dictionary<string, object>();
                }
                return initParams;
            }
        }
    }
}

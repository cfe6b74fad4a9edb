using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Identifies a script file need to be loaded on page.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Specify this attribute at the class level need to be apply to control or loadable script file and location of the file.
    /// </para>
    /// <para>
    /// You can apply this attribute more than once because its AllowMultiple has true value.
    /// This enables you to associate a class with other resources that are necessary for the proper use of the class.    
    /// </para>  
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequiredScriptAttribute : Attribute
    {
        /// <summary>
        /// LoadOrder is zero when no order is given, and it stays zero for the scriptName form.
        /// </summary>
        private readonly int order;
        private readonly Type controlType;
        private readonly string scriptName;

        /// <summary>
        /// Create new instance of the <see cref="RequiredScriptAttribute"/> class.
        /// </summary>
        /// <param name="scriptName">Script name.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="scriptName"/> is null or empty.</exception>
        public RequiredScriptAttribute(string scriptName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(scriptName, "scriptName");
            this.scriptName = scriptName;
        }

        /// <summary>
        /// Create new instance of the <see cref="RequiredScriptAttribute"/> class.
        /// </summary>
        /// <param name="controlType">Control type.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="controlType"/> is null.</exception>
        public RequiredScriptAttribute(Type controlType)
            : this(controlType, 0)
        { }

        /// <summary>
        /// Create new instance of the <see cref="RequiredScriptAttribute"/> class.
        /// </summary>
        /// <param name="controlType">Control type.</param>
        /// <param name="loadOrder">The load order of required script.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="controlType"/> is null.</exception>
        public RequiredScriptAttribute(Type controlType, int loadOrder)
        {
            // Unlike the scriptName form, the Type form does not allow a null type.
            if (controlType == null)
                throw new ArgumentNullException("controlType");

            this.controlType = controlType;
            this.order = loadOrder;
        }

        /// <summary>
        /// Control type.
        /// </summary>
        public Type ControlType
        {
            get { return controlType; }
        }

        /// <summary>
        /// Required script file name.
        /// </summary>
        public string ScriptName
        {
            get { return scriptName; }
        }

        /// <summary>
        /// The load order of required script.
        /// </summary>
        public int LoadOrder
        {
            get { return order; }
        }
    }
}

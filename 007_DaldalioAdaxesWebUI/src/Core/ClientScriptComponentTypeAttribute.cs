namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents the client component type that script controls will register as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ClientScriptComponentTypeAttribute : Attribute
    {
        private string componentType;

        /// <summary>
        /// Instantiates a new instance of <see cref="ClientScriptComponentTypeAttribute"/>.
        /// </summary>
        /// <param name="componentType">The component type to register the client component as.</param>
        public ClientScriptComponentTypeAttribute(string componentType)
        {
            // Null or empty is rejected here, so ComponentType always holds a non-empty name of
            // the client-side type.
            ExceptionHelper.ThrowIfNullOrEmpty(componentType, "componentType");

            this.componentType = componentType;
        }      

        /// <summary>
        /// Gets the component type to register the client component as.
        /// </summary>
        public string ComponentType
        {
            get { return componentType; }
        }
   }
}

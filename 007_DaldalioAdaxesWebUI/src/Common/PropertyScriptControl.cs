/*
 * Attributes that describe how a server control maps onto a client script component.
 * ClientProperty and ElementReference mark properties, ClientPropertyName gives a property's
 * client name, ClientScriptComponentType names one client type per class, and
 * ClientScriptReference lists a class's script files or resources with a load order.
 */
using System;
using Daldalio.Adaxes.Utils;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// A marker with no data that flags a property as one sent to the client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientPropertyNameAttribute : Attribute
    {
        private string propertyName;

        public string PropertyName
        {
            get { return this.propertyName; }
        }


        /// <summary>
        /// ExceptionHelper.ThrowIfNullOrEmpty checks the name, which rejects a null or empty client
        /// name when the attribute is built.
        /// </summary>
        public ClientPropertyNameAttribute(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            this.propertyName = propertyName;
        }
    }

    /// <summary>
    /// AllowMultiple = false gives each class at most one client component type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ClientScriptComponentTypeAttribute : Attribute
    {
        private string componentType;

        public string ComponentType
        {
            get { return componentType; }
        }

        public ClientScriptComponentTypeAttribute(string componentType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(componentType, "componentType");

            this.componentType = componentType;
        }
    }

    /// <summary>
    /// AllowMultiple = true lets a class list several scripts; LoadOrder is 0 unless it is set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ClientScriptReferenceAttribute : Attribute
    {
        private string resourceName;
        private int loadOrder;
        private string scriptFilePath;

        public int LoadOrder
        {
            get { return loadOrder; }
            set { loadOrder = value; }
        }

        public string ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }

        public string ScriptFilePath
        {
            get { return scriptFilePath; }
            set { scriptFilePath = value; }
        }
    }

    /// <summary>
    /// A marker for properties whose value refers to an element by ID, as ParentElementID does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ElementReferenceAttribute : Attribute
    {
    }
}

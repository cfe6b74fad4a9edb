namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;

    /// <summary>
    /// Identifies a property as being exposed from the client, where in combination with the <see cref="ScriptControlBase.OnGetScriptDescriptors"/> method, it will generate 
    /// client initialization information that will make the appropriate calls into the client to set the properties ensuring that the client object reflects the state of the server 
    /// object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientPropertyAttribute : Attribute
    {
        /// <summary>
        /// A marker attribute with no data; its presence alone marks the property for client-side
        /// initialization.
        /// </summary>
        public ClientPropertyAttribute()
        {
        }
    }
}

using System;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Marks property of the target control which is necessary for generate script descriptor
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredPropertyAttribute : Attribute
    {
        /// <summary>
        /// Checked by ScriptDescriptorBuilder.EnsureControlIsValid, which throws when a marked
        /// property is null or would not be serialized.
        /// </summary>
        public RequiredPropertyAttribute()
        { }
    }
}

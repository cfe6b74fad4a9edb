/*
 * Class-level attribute holding a method name, given once at construction and exposed through a
 * read-only property. Only one may be applied per class.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.Common
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ScriptBlockProviderAttribute : Attribute
    {
        private readonly string methodName;

        public ScriptBlockProviderAttribute(string methodName)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(
                "methodName", methodName);

            this.methodName = methodName;
        }

        public string MethodName
        {
            get { return methodName; }
        }
    }
}

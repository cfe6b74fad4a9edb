using System;

namespace Daldalio.Adaxes.Http.Swagger
{
    /// <summary>
    /// Names the type that a request is answered with, for the API description (Swagger) of
    /// requests whose response type the generic interface alone does not show.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ResponseTypeAttribute : Attribute
    {
        public ResponseTypeAttribute(Type responseType)
        {
            ResponseType = responseType;
        }

        public Type ResponseType { get; }
    }
}

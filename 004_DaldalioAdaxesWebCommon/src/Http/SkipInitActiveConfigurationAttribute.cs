using System;

namespace Daldalio.Adaxes.Web.Common.Http
{
    /// <summary>
    /// Indicates that the <see cref="AppHttpRequestState.ActiveConfiguration"/> should not be initialized when this controller action is called.
    /// <para>
    /// Only controller actions are checked for this attribute.
    /// </para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SkipInitActiveConfigurationAttribute : Attribute
    {

    }
}

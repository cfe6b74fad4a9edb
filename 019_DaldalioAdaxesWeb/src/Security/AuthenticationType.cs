using System;

namespace Daldalio.Adaxes.Web.Security
{
    /// <summary>
    /// <para>
    /// Represents types of authentication currently enabled for the application.
    /// </para>
    /// </summary>
    [Serializable]
    public enum AuthenticationType
    {
        /// <summary>
        /// <para>No authentication was configured.</para>
        /// </summary>
        None,
        /// <summary>
        /// <para>Integrated Windows authentication.</para>
        /// </summary>
        Windows,
        /// <summary>
        /// <para>Forms authentication.</para>
        /// </summary>
        Forms
    }
}

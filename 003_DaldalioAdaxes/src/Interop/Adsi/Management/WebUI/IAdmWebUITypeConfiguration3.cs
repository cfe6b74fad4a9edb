using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Extends <see cref="IAdmWebUITypeConfiguration2"/>; web interface type configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("D7ABA620-19F1-5F84-9969-54806CD035C7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITypeConfiguration3 : IAdmWebUITypeConfiguration2
    {
        IAdmWebUIDesignThemeSettings DesignThemeSettings { get; set; }

        /// <summary>
        /// Callers invoke it to find out whether the object supports this interface at all.
        /// </summary>
        void PingIAdmWebUITypeConfiguration3();
    }
}

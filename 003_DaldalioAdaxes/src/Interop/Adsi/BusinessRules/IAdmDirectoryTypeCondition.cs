namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks the kind of directory (on-premises, Microsoft Entra) the object is in.
    /// </summary>
    [Guid("D2B3471E-A240-4801-BA95-EBA1A372E3FE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmDirectoryTypeCondition : IAdmCondition
    {
        Daldalio.Adaxes.Directory.DirectoryType DirectoryType { get; set; }
    }
}

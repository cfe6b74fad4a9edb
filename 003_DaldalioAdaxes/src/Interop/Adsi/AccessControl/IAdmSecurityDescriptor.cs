using System.Runtime.InteropServices;
namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// Adm Security Descriptor interface
    /// </summary>
    [ComVisible(true)]
    [Guid("2311C354-3470-4e52-A141-E78CD4E59AF7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSecurityDescriptor
    {
    /// <summary>
    /// RawData property
    /// </summary>
    object RawData
    {
    	// The getter is marshaled as a VARIANT, so COM clients receive the raw descriptor data
    	// wrapped in a variant rather than a typed value.
    	[return: MarshalAs(UnmanagedType.Struct)]
    	get;
    }
    
    }
}

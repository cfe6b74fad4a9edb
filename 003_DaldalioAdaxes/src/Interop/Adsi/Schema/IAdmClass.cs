/*
 * Extends the schema class with a relative-name string, a default security descriptor string and
 * an attribute search that takes its criteria as a plain int of combined bits.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

    [Guid("D3BEFA52-B37B-47DE-957B-FF1FE87DC4B5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmClass : IADsClass, IADs, IAdmSchemaObject
    {
        string Rdn { get; }

        string DefaultSecurityDescriptor { get; }

        IADsCollection FindAttributes(int queryCriteria);
    }
}

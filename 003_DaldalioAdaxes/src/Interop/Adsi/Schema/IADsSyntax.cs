/*
 * Declares the ADSI syntax-object interface for COM interop. It has the IADs base members,
 * followed by one int property for the OLE Automation data type.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.Cache;

    /// <summary>
    /// No InterfaceType attribute is given, so the runtime treats this interface as dual, the same
    /// as the schema interfaces that state it.
    /// </summary>
    [ComImport]
    [Guid("C8F93DD2-4AE0-11CF-9E73-00AA004A5691")]
    public interface IADsSyntax : IADs
    {
        string Name { get; }

        string Class { get; }

        string GUID { get; }

        string ADsPath { get; }

        string Parent { get; }

        string Schema { get; }

        void GetInfo();

        void SetInfo();

        [return: MarshalAs(UnmanagedType.Struct)]
        object Get([In] string nameArg);

        void Put([In] string nameArg, [In] [MarshalAs(UnmanagedType.Struct)] object propertyArg);

        [return: MarshalAs(UnmanagedType.Struct)]
        object GetEx([In] string nameArg);

        void PutEx(
            [In] ADS_PROPERTY_OPERATION_ENUM controlCodeArg,
            [In] string nameArg,
            [In] [MarshalAs(UnmanagedType.Struct)] object propertyArg);

        void GetInfoEx([In] [MarshalAs(UnmanagedType.Struct)] object propsArg, [In] int reservedArg);

        int OleAutoDataType { get; set; }
    }
}

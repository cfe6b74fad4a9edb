/*
 * Declares the ADSI schema-attribute interface for COM interop. The IADs base members come first,
 * followed by the attribute's OID, syntax, value range and whether it holds several values.
 * Changes go through the property cache and need SetInfo to be stored.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("C8F93DD3-4AE0-11CF-9E73-00AA004A5691")]
    public interface IADsProperty : IADs
    {
        /// <summary>
        /// Repeats the IADs members in base order, because the runtime does not take base slots
        /// from an imported interface.
        /// </summary>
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

        string OID { get; set; }

        string Syntax { get; set; }

        /// <summary>
        /// MaxRange comes before MinRange in slot order; keep that order even though it reads
        /// backwards.
        /// </summary>
        int MaxRange { get; set; }

        int MinRange { get; set; }

        bool MultiValued
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        IADsCollection Qualifiers();
    }
}

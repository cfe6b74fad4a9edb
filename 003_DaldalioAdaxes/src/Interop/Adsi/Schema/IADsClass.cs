/*
 * Declares the ADSI schema-class interface for COM interop, so managed code can read and edit a
 * class definition. This covers its identity, whether it is abstract, auxiliary or a container,
 * and which properties, superiors and parents it allows. Values go through the ADSI property
 * cache: Put and PutEx change the cache, SetInfo writes it to the store and GetInfo reloads it.
 * Many members travel as VARIANTs or VARIANT_BOOLs, so each accessor must keep its marshalling
 * attribute.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

    /// <summary>
    /// ComImport with a fixed GUID binds to an existing COM interface. The runtime calls members by
    /// vtable slot in declaration order, so members must not be reordered, inserted or removed.
    /// </summary>
    [ComImport]
    [Guid("C8F93DD0-4AE0-11CF-9E73-00AA004A5691")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IADsClass : IADs
    {
        /// <summary>
        /// The IADs members are declared again because an imported interface does not inherit its
        /// base's slots. They must come first and stay in the base order.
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

        /// <summary>
        /// Put only changes the cached value; nothing is stored until SetInfo is called.
        /// </summary>
        void Put([In] string nameArg, [In] [MarshalAs(UnmanagedType.Struct)] object propertyArg);

        [return: MarshalAs(UnmanagedType.Struct)]
        object GetEx([In] string nameArg);

        void PutEx(
            [In] ADS_PROPERTY_OPERATION_ENUM controlCodeArg,
            [In] string nameArg,
            [In] [MarshalAs(UnmanagedType.Struct)] object propertyArg);

        void GetInfoEx([In] [MarshalAs(UnmanagedType.Struct)] object propsArg, [In] int reservedArg);

        string PrimaryInterface { get; }

        string CLSID { get; set; }

        string OID { get; set; }

        bool Abstract
        {
            // VariantBool marshals as a 16-bit VARIANT_BOOL, where true is -1 and false is 0,
            // instead of a 4-byte BOOL.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        bool Auxiliary
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        /// <summary>
        /// Returned as a VARIANT, so callers must check its runtime type before use.
        /// </summary>
        object MandatoryProperties
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object OptionalProperties
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object NamingProperties
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object DerivedFrom
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object AuxDerivedFrom
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object PossibleSuperiors
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object Containment
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        bool Container
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        string HelpFileName { get; set; }

        int HelpFileContext
        {
            // U4 marshals the value as an unsigned 32-bit number, so a context above int.MaxValue
            // appears as a negative int here.
            [return: MarshalAs(UnmanagedType.U4)]
            get;
            [param: MarshalAs(UnmanagedType.U4)]
            set;
        }

        IADsCollection Qualifiers();
    }
}

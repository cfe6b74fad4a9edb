/*
 * Declares managed views of the ADSI property-cache interfaces, imported under their ADSI GUIDs,
 * together with IAdmPropertyList, which extends the ADSI list, and the operation codes an entry
 * carries. A list yields entries, and each entry has a name, an ADSTYPEENUM type, a ControlCode
 * and values. Because the ADSI interfaces are ComImport, the order of their members must match the
 * native vtable slot for slot.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Cache
{
    using System;
    using System.Runtime.InteropServices;
    #region Распечатанные интерфейсы
    [Guid("05792C8E-941F-11D0-8529-00C04FD8D503")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComImport]
    public interface IADsPropertyEntry
    {
        void Clear();

        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }


        ADSTYPEENUM ADsType
        {
            get;
            set;
        }


        ADS_PROPERTY_OPERATION_ENUM ControlCode
        {
            get;
            set;
        }


        /// <summary>
        /// Values crosses COM as a VARIANT, so this declaration does not fix whether it holds one
        /// value or an array.
        /// </summary>
        object Values
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

    }


    [Guid("C6F602B6-8F69-11D0-8528-00C04FD8D503")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComImport]
    public interface IADsPropertyList
    {        
        /// <summary>
        /// PropertyCount is marshaled as an unsigned 32-bit value but exposed as int.
        /// </summary>
        int PropertyCount
        {
            [return: MarshalAs(UnmanagedType.U4)]
            get;
        }

        /// <summary>
        /// Next, Skip and Reset share one cursor over the list: Next returns the entry at the
        /// cursor, Skip moves the cursor forward by count, and Reset returns it to the start.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object Next();


        void Skip(
            [In] int count);


        void Reset();


        /// <summary>
        /// Item takes its index as a VARIANT, which ADSI accepts as either a position or a property
        /// name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item(
            [In, MarshalAs(UnmanagedType.Struct)] object indx);


        [return: MarshalAs(UnmanagedType.Struct)]
        object GetPropertyItem(
            [In] string propItemName,
            [In] ADSTYPEENUM typeArg);


        /// <summary>
        /// PutPropertyItem and ResetPropertyItem each take a VARIANT argument, and
        /// PurgePropertyList takes no argument and clears the whole list.
        /// </summary>
        void PutPropertyItem(
            [In, MarshalAs(UnmanagedType.Struct)] object varItem);


        void ResetPropertyItem(
            [In, MarshalAs(UnmanagedType.Struct)] object varData);


        void PurgePropertyList();
        
    }


    [Guid("79FA9AD0-A97C-11D0-8534-00C04FD8D503")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComImport]
    public interface IADsPropertyValue
    {
        void Clear();


        ADSTYPEENUM ADsType
        {
            get;
            set;
        }


        string DNString
        {
            get;
            set;

        }

        string CaseExactString
        {
            get;
            set;
        }


        string CaseIgnoreString
        {
            get;
            set;
        }


        string PrintableString
        {
            get;
            set;
        }


        string NumericString
        {
            get;
            set;
        }


        /// <summary>
        /// Boolean is typed as int, so callers read a number and test it against zero.
        /// </summary>
        int Boolean
        {
            get;
            set;
        }


        int Integer
        {
            get;
            set;
        }


        object OctetString
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }


        object SecurityDescriptor
        {
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [param: MarshalAs(UnmanagedType.IDispatch)]
            set;
        }


        object LargeInteger
        {
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [param: MarshalAs(UnmanagedType.IDispatch)]
            set;
        }


        /// <summary>
        /// UTCTime marshals as an OLE DATE, which stores no time zone, so treating the value as UTC
        /// is up to the caller.
        /// </summary>
        DateTime UTCTime
        {
            get;
            set;
        }
 
    }


    [Guid("306E831C-5BC7-11D1-A3B8-00C04FB950DC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComImport]
    public interface IADsPropertyValue2
    {
        /// <summary>
        /// The type is passed by reference: the caller supplies the ADSTYPEENUM it wants, and the
        /// native side can overwrite it with the type it actually returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetObjectProperty(
            [In, Out] ref ADSTYPEENUM typeArg);

        void PutObjectProperty(
            [In] ADSTYPEENUM typeArg,
            [In] object valueArg);
    }


    #endregion

    #region Объявления классов

    /// <summary>
    /// Unlike the imported interfaces above, this interface is ComVisible under its own GUID. It
    /// inherits the IADsPropertyList members and adds CopyTo, which copies into another
    /// IAdmPropertyList, along with an int mask per property name.
    /// </summary>
    [Guid("1BC4D0FA-CDE6-4e6b-BDF4-AF0EFC42D0FD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmPropertyList : IADsPropertyList
    {
        void CopyTo(IAdmPropertyList targetArg);

        int GetPropertyItemMask(
            [In, MarshalAs(UnmanagedType.BStr)] 
            string propName);

        void PutPropertyItemMask(
            [In, MarshalAs(UnmanagedType.BStr)] 
            string propName,
            [In, MarshalAs(UnmanagedType.I4)] 
            int propMask);
    }

    #endregion

    #region Распечатанные перечисления
    /** @name ADS_PROPERTY_OPERATION_ENUM 
    * @memo Property operation.
        *
        *
        * @doc  Property operation.

        ADS_PROPERTY_DELETE - Values in property should be deleted.

        ADS_PROPERTY_NONE - No operations with property.

        ADS_PROPERTY_UPDATE - Update the property value.

        ADS_PROPERTY_APPEND - Value should be updated for single-valued property and appended for the multi-valued one.
    */
    [ComVisible(true)]
    public enum ADS_PROPERTY_OPERATION_ENUM
    {
        /// <summary>
        /// Values 1 to 4 match ADSI's own control codes and are sent to ADSI as they stand, so they
        /// must keep these numbers.
        /// </summary>
        ADS_PROPERTY_NONE = 0, 
        ADS_PROPERTY_CLEAR = 1, 
        ADS_PROPERTY_UPDATE = 2, 
        ADS_PROPERTY_APPEND = 3, 
        ADS_PROPERTY_DELETE = 4, 
        // Not an ADSI control code: AdmSerializablePropertyList marks entries that hold values as loaded, not
        // modified (RemoveNotModifiedEntries drops them); no caller fixes its value, so the next free one.
        ADS_PROPERTY_INIT = 5,
    }
    #endregion

}

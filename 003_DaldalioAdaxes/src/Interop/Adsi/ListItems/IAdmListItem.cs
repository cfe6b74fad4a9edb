/*
 * Defines the COM contract for a list whose items are directory objects, approval requests, log
 * records or custom entries, each addressed by an integer ID. A builder adds items singly or from
 * search results and is finished with SetCompleted or SetFailed. Each single-item Add method
 * returns an int, and AddSearchResults returns an int array, matching the integer IDs that the
 * builder's Result, an IAdmListItems, accepts. Readers use those IDs to query items, styles,
 * types, column values and directory objects. They can also page through the list with an iterator
 * and check Completed, Aborted and the generation error and logs.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ListItems
{
    /// <summary>
    /// This is a Flags enum, so its values are bit masks meant to be ORed. For example, BOLD |
    /// ITALIC is 2 + 4 = 6, and REGULAR, being 0, means no bit is set. Test a style with (FontStyle
    /// &amp; BOLD) != 0, not with equality, or a combined value such as 6 will not match BOLD.
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum ADM_LISTITEMFONTSTYLES_ENUM
    {
        ADM_LISTITEMFONTSTYLE_REGULAR = 0,
        ADM_LISTITEMFONTSTYLE_BOLD = 2,
        ADM_LISTITEMFONTSTYLE_ITALIC = 4,
        ADM_LISTITEMFONTSTYLE_STRIKEDOUT = 8,
    }

    [ComVisible(true)]
    public enum ADM_LISTITEMTYPE_ENUM
    {
        /// <summary>
        /// The explicit numbers are the values COM clients see for Type and ItemType, so existing
        /// entries must keep them.
        /// </summary>
        ADM_LISTITEMTYPE_ADOBJECT = 0,
        ADM_LISTITEMTYPE_APPROVALREQUEST = 1,
        ADM_LISTITEMTYPE_LOGRECORD = 2,
        ADM_LISTITEMTYPE_CUSTOM = 3,
    }

    [Guid("3F7219A9-DDC5-4E11-9611-88C5242B85D4")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItem
    {
        int ID { get; set; }

        ADM_LISTITEMTYPE_ENUM Type { get; }

        IAdmListItemStyle Style { get; }
    }

    [Guid("20CA99B8-FFC2-43D2-91D7-840FC8306DE7")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemCustom : IAdmListItem
    {
        int Icon { get; set; }
    }

    [Guid("C03B9FBF-A233-4819-BB47-124E5CBCB5B8")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemIterator
    {
        /// <summary>
        /// Both fetch methods take a page size and return arrays, which COM carries as SAFEARRAYs.
        /// </summary>
        int[] GetNextIDs(int pageSizeArg);

        IAdmListItem[] GetNext(int pageSizeArg);

        void Reset();
    }

    [Guid("35709CA8-6A18-44B9-87AE-3F5EBBEE986A")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemLogRecord : IAdmListItem
    {
        Daldalio.Adaxes.Interop.Adsi.Logging.IAdmLogRecord LogRecord { get; }
    }

    [Guid("164A8A60-AD30-4C23-9357-310FEF6A450A")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemStyle
    {
        int TextColor { get; set; }
        int BackgroundColor { get; set; }
        ADM_LISTITEMFONTSTYLES_ENUM FontStyle { get; set; }
    }

    [Guid("C6243096-CF98-4474-ADF5-02345F441C78")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemTypeInfo
    {
        int Count { get; }

        ADM_LISTITEMTYPE_ENUM ItemType { get; }

        object SubType { get; }
    }

    [Guid("0A2557F6-3BE2-442E-8782-DF79F3EA3E83")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItems
    {
        bool Completed { get; }

        bool Aborted { get; }

        /// <summary>
        /// Because GenerationException is typed object, COM callers receive it as a VARIANT rather
        /// than as a typed exception.
        /// </summary>
        object GenerationException { get; }

        IAdmExecutionLogEntryCollection GenerationLog { get; }

        IAdmExecutionLogEntryCollection DataRetrievalLog { get; }

        void Abort();

        Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResult[] GetColumnValues(
            int[] itemIDsArg,
            object[] columnsArg);

        int[] GetAllItemIDs(bool throwIfGenerationNotCompleteArg);

        int GetCount(bool throwIfGenerationNotCompleteArg);

        IAdmListItem GetItem(int itemIdArg);

        IAdmListItem[] GetItems(int[] itemIDsArg);

        IAdmTop GetDirectoryObject(int itemIdArg);

        /// <summary>
        /// Obsolete only raises a compiler warning, and the member keeps its vtable slot. Deleting
        /// it would shift every later slot for early-bound clients, and the same holds for Remove
        /// below.
        /// </summary>
        [Obsolete("Use the GetDirectoryObject method instead.")]
        IAdmTop GetADObject(int itemIdArg);

        IAdmListItemStyle[] GetItemStyles(int[] itemIDsArg);

        IAdmListItemTypeInfo[] GetItemTypes(int[] itemIDsArg);

        IAdmListItems Copy(int[] itemIDsArg);

        [Obsolete("The method is not supported.")]
        void Remove(int[] itemIDsArg);

        void ResetColumnValues(int[] itemIDsArg, string[] columnNamesArg);

        IAdmListItemIterator CreateIterator();

        void Ping();
    }

    [Guid("B36C6289-4107-4E28-BDF5-CA1AEDEEFE90")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemsBuilder
    {
        IAdmListItems Result { get; }

        int AddDirectoryObjectItem(Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResult searchResultArg);

        /// <summary>
        /// searchArg is marshaled as a bare IUnknown pointer rather than a VARIANT, so the declared
        /// type gives no compile-time check of which interface the object carries.
        /// </summary>
        int[] AddSearchResults(
            [MarshalAs(UnmanagedType.IUnknown)] object searchArg,
            IAdmKeyValuePair[] columnValuesArg);

        int AddLogRecordItem(Daldalio.Adaxes.Interop.Adsi.Logging.IAdmLogRecord logRecordArg);

        int AddApprovalRequestItem(Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResult searchResultArg);

        int AddCustomItem(
            int iconIndexArg,
            string displayNameArg,
            string displayTypeArg,
            IAdmKeyValuePair[] columnValuesArg);

        void SetCompleted();

        void SetFailed(Exception exceptionArg);
    }

    [Guid("242C525A-25C0-49C9-9B94-0C8F807D0E3D")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmListItemsBuilderFactory
    {
        IAdmListItemsBuilder Create();

        IAdmListItemsBuilder CreateFor(IAdmListItems listItemsArg);
    }
}

/*
 * Converts directory-search data between managed objects and the native layouts that the search
 * interface reads and writes. Two kinds of data pass through here: arrays of search preferences
 * and single result columns that hold arrays of tagged values. Every value goes through a per-type
 * marshaler picked by its type tag. For the provider-specific tag, the choice also depends on the
 * preference kind or the column name. Memory written to native form comes from the COM task
 * allocator, and each To/Write method has a matching Free method that walks the same layout to
 * release nested buffers before the outer block.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

using CachedAdsType = Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM;

using AdsDNWithBinaryStruct = Daldalio.Adaxes.Interop.Adsi.NonAutomation.AdsDNWithBinaryStruct;
using AdsDNWithStringStruct = Daldalio.Adaxes.Interop.Adsi.NonAutomation.AdsDNWithStringStruct;
using AdsSortKey = Daldalio.Adaxes.Interop.Adsi.NonAutomation.AdsSortKey;
using AdsVlv = Daldalio.Adaxes.Interop.Adsi.NonAutomation.AdsVlv;
using AdsValue = Daldalio.Adaxes.Interop.Adsi.NonAutomation.AdsValue;
using AdsSearchColumn = Daldalio.Adaxes.Interop.Adsi.NonAutomation.AdsSearchColumn;
using ADS_STATUSENUM = Daldalio.Adaxes.Interop.Adsi.NonAutomation.ADS_STATUSENUM;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    static class DirectorySearchMarshaler
    {
        #region AdsValueGeneric

        /// <summary>
        /// Raw 16-byte view of the value union as four 32-bit words. The boolean, integer,
        /// large-integer and time marshalers read and write this view directly.
        /// </summary>
        [Serializable]
        internal struct AdsValueGeneric
        {
            public Int32 A;

            public Int32 B;

            public Int32 C;

            public Int32 D;
        }

        #endregion

        #region AdsValueOctetString

        /// <summary>
        /// Length-plus-pointer view of the union, used for byte arrays and for the sort-key and VLV
        /// blocks. Length counts bytes.
        /// </summary>
        [Serializable]
        internal struct AdsValueOctetString
        {
            public Int32 Length;

            public IntPtr Value;
        }

        #endregion

        #region AdsValuePointer

        /// <summary>
        /// Single-pointer view of the union, used for strings and for the two DN-with-extra-data
        /// blocks.
        /// </summary>
        [Serializable]
        internal struct AdsValuePointer
        {
            public IntPtr Value;
        }

        #endregion

        #region ADSVALUE

        /// <summary>
        /// Tagged value with an explicit layout: a 4-byte type tag, 4 bytes of padding, then a
        /// union at offset 8. The union is what one of the three views above reads. Its size is 24
        /// on both 32- and 64-bit processes, because the 16-byte generic view is the largest member
        /// and 24 is already pointer-aligned.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct ADSVALUE
        {
            [FieldOffset(0)]
            public CachedAdsType Type;

            /// <summary>
            /// Keeps the union at offset 8 so that pointer members stay 8-byte aligned in 64-bit
            /// processes.
            /// </summary>
            [FieldOffset(4)]
            internal readonly Int32 Pad;

            [FieldOffset(8)]
            public AdsValueGeneric Generic;

            [FieldOffset(8)]
            public AdsValueOctetString OctetString;

            [FieldOffset(8)]
            public AdsValuePointer Pointer;
        }

        #endregion

        #region ADS_SEARCHPREF_INFO

        /// <summary>
        /// Native search preference record. It uses sequential layout, so the padding fields decide
        /// where Value and Status sit.
        /// </summary>
        struct ADS_SEARCHPREF_INFO
        {
            public ADM_SEARCHPREF_ENUM SearchPref;

            /// <summary>
            /// Puts Value at offset 8, after the 4-byte preference id.
            /// </summary>
            internal readonly Int32 Pad1;

            public ADSVALUE Value; 
            
            /// <summary>
            /// Sits at offset 32 (4 + 4 + 24); UpdateSearchPreferencesStatus writes to this spot
            /// directly.
            /// </summary>
            public ADS_STATUSENUM Status;

            internal readonly Int32 Pad2;
        }

        #endregion
        
        #region ADS_SEARCH_COLUMN

        /// <summary>
        /// Native result column: an owned wide-string name, a type tag, and a block of NumValues
        /// consecutive value records.
        /// </summary>
        struct ADS_SEARCH_COLUMN
        {
            public IntPtr AttributeName;

            public CachedAdsType AdsType;

            /// <summary>
            /// Points to NumValues contiguous value records; it may be zero when the column has no
            /// values.
            /// </summary>
            public IntPtr Values;

            public int NumValues;

            public readonly IntPtr Reserved;
        }

        #endregion

        #region ADS_SORT_KEY

        /// <summary>
        /// Native sort key. The strings are marshaled as wide-string pointers that the interop
        /// marshaler allocates and frees itself.
        /// </summary>
        struct ADS_SORT_KEY
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string AttributeType;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Reserved;

            /// <summary>
            /// One byte, where zero means ascending and anything else means reverse order.
            /// </summary>
            public byte ReverseOrder;
        }

        #endregion

        #region ADS_VLV

        /// <summary>
        /// Native VLV request. Target and ContextID are raw pointers that the VLV marshaler
        /// allocates and frees by hand.
        /// </summary>
        struct ADS_VLV
        {
            public int BeforeCount;

            public int AfterCount;

            public int Offset;

            public int ContentCount;

            public IntPtr Target;

            public int ContextIDLength;

            public IntPtr ContextID;
        }

        #endregion

        #region SearchPreferences

        /// <summary>
        /// Copies numPrefs native records into new managed objects and leaves the native block
        /// untouched. A null pointer gives null, not an empty array, so callers can tell "no block"
        /// from "zero preferences".
        /// </summary>
        public static AdsSearchPrefInfo[] MarshalSearchPreferencesFromUnmanaged(IntPtr ptr, int numPrefs)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }

            // The record stride; each iteration reads one record and then moves this many bytes
            // forward.
            int structSize = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
            var searchPrefs = new AdsSearchPrefInfo[numPrefs];

            IntPtr currentPtr = ptr;

            for (int i = 0; i < numPrefs; i++)
            {
                var adsSearchPref = (ADS_SEARCHPREF_INFO)Marshal.PtrToStructure(currentPtr, typeof(ADS_SEARCHPREF_INFO));

                searchPrefs[i] = ConvertSearchPrefInfo(adsSearchPref);
                currentPtr = AdvanceIntPtr(currentPtr, structSize);
            }

            return searchPrefs;
        }

        /// <summary>
        /// Allocates one block that is exactly searchPrefs.Length records long and fills it. The
        /// caller owns the block and must release it with FreeSearchPreferences, using the same
        /// count, so nested value buffers are freed too.
        /// </summary>
        public static IntPtr MarshalSearchPreferencesToUnmanaged(AdsSearchPrefInfo[] searchPrefs)
        {
            if (searchPrefs == null)
            {
                return IntPtr.Zero;
            }

            int structSize = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
            var ptrStructures = Marshal.AllocCoTaskMem(structSize * searchPrefs.Length);
            WriteSearchPreferencesToUnmanaged(searchPrefs, ptrStructures);

            return ptrStructures;
        }

        /// <summary>
        /// Writes each preference into consecutive records starting at ptrDestination. The
        /// destination must hold at least source.Length records.
        /// </summary>
        public static void WriteSearchPreferencesToUnmanaged(AdsSearchPrefInfo[] source, IntPtr ptrDestination)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            int structSize = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
            IntPtr currentPtr = ptrDestination;

            for (int i = 0; i < source.Length; i++)
            {
                // Passing false means whatever was at the destination is not freed first, so the
                // destination should be fresh or already released.
                Marshal.StructureToPtr(ConvertSearchPrefInfo(source[i]), currentPtr, false);
                currentPtr = AdvanceIntPtr(currentPtr, structSize);
            }
        }

        /// <summary>
        /// Copies only the Status of each managed preference back into an existing native block.
        /// The SearchPref and Value fields are left as they are, so no value buffer is reallocated.
        /// </summary>
        public static void UpdateSearchPreferencesStatus(AdsSearchPrefInfo[] source, IntPtr destination)
        {
            var currentPtr = destination;
            int structSize = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
            // Offset of Status inside a record: preference id (4) + padding (4) + value record
            // (24) = 32.
            int offset = Marshal.SizeOf(typeof(Int32)) + Marshal.SizeOf(typeof(Int32)) + Marshal.SizeOf(typeof(ADSVALUE));

            for (int i = 0; i < source.Length; i++)
            {
                Marshal.WriteInt32(currentPtr, offset, (int)source[i].Status);
                currentPtr = AdvanceIntPtr(currentPtr, structSize);
            }
        }

        /// <summary>
        /// Releases what MarshalSearchPreferencesToUnmanaged allocated. It first frees each
        /// record's nested value buffers, then the block itself. numPreferences must match the
        /// count used when the block was written.
        /// </summary>
        public static void FreeSearchPreferences(IntPtr structures, int numPreferences)
        {
            if (structures == IntPtr.Zero)
            {
                return;
            }

            Debug.Assert(numPreferences >= 0);
            int structSize = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
            IntPtr currentPtr = structures;

            for (int i = 0; i < numPreferences; i++)
            {
                var adsSearchPref = (ADS_SEARCHPREF_INFO)Marshal.PtrToStructure(currentPtr, typeof(ADS_SEARCHPREF_INFO));

                // The preference kind has to be passed along so that provider-specific values
                // reach the sort-key or VLV free logic, not the plain byte-array one.
                FreeAdsValueFields(adsSearchPref.Value, GetProviderSpecificType(adsSearchPref.SearchPref));
                currentPtr = AdvanceIntPtr(currentPtr, structSize);
            }

            Marshal.FreeCoTaskMem(structures);
        }

        /// <summary>
        /// The preference id chooses the provider-specific type, so sort and VLV values are decoded
        /// as structures, not as raw bytes.
        /// </summary>
        static AdsSearchPrefInfo ConvertSearchPrefInfo(ADS_SEARCHPREF_INFO source)
        {
            return new AdsSearchPrefInfo
            {
                SearchPreference = source.SearchPref,
                Value = ConvertAdsValue(source.Value, GetProviderSpecificType(source.SearchPref)),
                Status = source.Status
            };
        }

        /// <summary>
        /// Builds a native record whose value buffers are newly allocated; the records filled from
        /// this are released later by FreeSearchPreferences.
        /// </summary>
        static ADS_SEARCHPREF_INFO ConvertSearchPrefInfo(AdsSearchPrefInfo source)
        {
            return new ADS_SEARCHPREF_INFO
            {
                SearchPref = source.SearchPreference,
                Value = ConvertAdsValue(source.Value, GetProviderSpecificType(source.SearchPreference)),
                Status = source.Status
            };
        }

        #endregion

        #region SearchResults

        /// <summary>
        /// Reads one native column into a managed column, copying the name and every value. A zero
        /// pointer gives null. When the value pointer is zero or the count is 0, Values stays null
        /// instead of becoming an empty array.
        /// </summary>
        public static AdsSearchColumn MarshalSearchColumnFromUnmanaged(IntPtr source)
        {
            if (source == IntPtr.Zero)
            {
                return null;
            }

            var attribute = new AdsSearchColumn();
            var sCol = (ADS_SEARCH_COLUMN)Marshal.PtrToStructure(source, typeof(ADS_SEARCH_COLUMN));

            attribute.AttributeName = Marshal.PtrToStringUni(sCol.AttributeName);
            attribute.AdsType = sCol.AdsType;

            if (sCol.Values == IntPtr.Zero || sCol.NumValues == 0)
            {
                attribute.Values = null;
            }
            else
            {
                var structSize = Marshal.SizeOf(typeof(ADSVALUE));
                var ptrCurrent = sCol.Values;
                attribute.Values = new Adaxes.Interop.Adsi.NonAutomation.AdsValue[sCol.NumValues];

                for (int i = 0; i < sCol.NumValues; i++)
                {
                    var adsvalue = (ADSVALUE)Marshal.PtrToStructure(ptrCurrent, typeof(ADSVALUE));
                    // The column name is checked for each value so that provider-specific values
                    // in the VLV-response column are decoded as VLV structures.
                    attribute.Values[i] = ConvertAdsValue(adsvalue, GetProviderSpecificType(attribute.AttributeName));

                    ptrCurrent = AdvanceIntPtr(ptrCurrent, structSize);
                }
            }

            return attribute;
        }

        /// <summary>
        /// Returns a column-sized block with every byte set to zero. Null pointers and a zero count
        /// make FreeAdsColumnFields and FreeAdsColumn safe on a column that was never filled.
        /// </summary>
        public static IntPtr AllocateMemoryForEmptyAdsSearchColumn()
        {
            int structSize = Marshal.SizeOf(typeof(ADS_SEARCH_COLUMN));
            var mem = Marshal.AllocCoTaskMem(structSize);

            for (int i = 0; i < structSize; i++)
            {
                Marshal.WriteByte(mem, i, 0);
            }

            return mem;
        }

        /// <summary>
        /// Fills a column record at destination with a newly allocated name and value block.
        /// Existing contents are overwritten without being freed, so a reused column should go
        /// through FreeAdsColumnFields first.
        /// </summary>
        public static void WriteAdsColumnToUnmanaged(AdsSearchColumn source, IntPtr destination)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            var col = new ADS_SEARCH_COLUMN();
            col.AttributeName = Marshal.StringToCoTaskMemUni(source.AttributeName);
            col.AdsType = source.AdsType;

            // Null and empty value arrays both become a zero pointer with count 0, the same shape
            // MarshalSearchColumnFromUnmanaged reads back as null.
            if (source.Values == null || source.Values.Length == 0)
            {
                col.Values = IntPtr.Zero;
                col.NumValues = 0;
            }
            else
            {
                col.NumValues = source.Values.Length;

                var valueSize = Marshal.SizeOf(typeof(ADSVALUE));
                col.Values = Marshal.AllocCoTaskMem(valueSize * col.NumValues);
                var currentPtr = col.Values;

                for (int i = 0; i < source.Values.Length; i++)
                {
                    // Each value is written into its own record slot, and its nested buffers are
                    // allocated by the marshaler that matches its type.
                    Marshal.StructureToPtr(ConvertAdsValue(source.Values[i], GetProviderSpecificType(source.AttributeName)), currentPtr, false);
                    currentPtr = AdvanceIntPtr(currentPtr, valueSize);
                }
            }

            Marshal.StructureToPtr(col, destination, false);
        }

        /// <summary>
        /// Frees the column's name, values and nested buffers, then the column block itself. Use
        /// this for blocks from AllocateMemoryForEmptyAdsSearchColumn.
        /// </summary>
        public static void FreeAdsColumn(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return;
            }

            FreeAdsColumnFields(ptr);
            Marshal.FreeCoTaskMem(ptr);
        }

        /// <summary>
        /// Frees everything the column points to but not the column record, so the record can be
        /// filled again or freed by its owner.
        /// </summary>
        public static void FreeAdsColumnFields(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return;
            }

            var adsColumn = (ADS_SEARCH_COLUMN)Marshal.PtrToStructure(ptr, typeof(ADS_SEARCH_COLUMN));
            // The name is read before its buffer is freed because it is needed below to pick the
            // right free logic for provider-specific values.
            string name = Marshal.PtrToStringUni(adsColumn.AttributeName);
            Marshal.FreeCoTaskMem(adsColumn.AttributeName);

            // With no values there is nothing more to free.
            if (adsColumn.Values == IntPtr.Zero || adsColumn.NumValues == 0)
            {
                return;
            }

            int structSize = Marshal.SizeOf(typeof(ADSVALUE));
            var current = adsColumn.Values;

            for (int i = 0; i < adsColumn.NumValues; i++)
            {
                var adsValue = (ADSVALUE)Marshal.PtrToStructure(current, typeof(ADSVALUE));
                // Each value frees only its nested buffers; the contiguous value block is freed
                // once, after the loop.
                FreeAdsValueFields(adsValue, GetProviderSpecificType(name));
                current = AdvanceIntPtr(current, structSize);
            }

            Marshal.FreeCoTaskMem(adsColumn.Values);
        }

        #endregion

        #region AdsValue

        /// <summary>
        /// The tag stored in the native record picks the marshaler.
        /// </summary>
        static AdsValue ConvertAdsValue(ADSVALUE source, Type providerSpecificType)
        {
            return AdsValueMarshaler.GetValueMarshaler(source.Type, providerSpecificType).MarshalFromUnmanaged(source);
        }

        /// <summary>
        /// The managed value's own Type tag picks the marshaler, so the tag has to match the
        /// runtime type of Value or the cast inside the marshaler throws.
        /// </summary>
        static ADSVALUE ConvertAdsValue(AdsValue source, Type providerSpecificType)
        {
            return AdsValueMarshaler.GetValueMarshaler(source.Type, providerSpecificType).MarshalToUnmanaged(source);
        }

        static void FreeAdsValueFields(ADSVALUE value, Type providerSpecificType)
        {
            AdsValueMarshaler.GetValueMarshaler(value.Type, providerSpecificType).FreeValueFields(value);
        }

        /// <summary>
        /// Strategy base class: one stateless instance per value kind, shared across all calls,
        /// each converting in both directions and freeing what its to-unmanaged side allocates.
        /// </summary>
        abstract class AdsValueMarshaler
        {
            static readonly StringValueMarshaler stringValueMarshaler = new StringValueMarshaler(); 
            static readonly BooleanValueMarshaler booleanValueMarshaler = new BooleanValueMarshaler(); 
            static readonly IntegerValueMarshaler integerValueMarshaler = new IntegerValueMarshaler(); 
            static readonly ByteArrayValueMarshaler byteArrayValueMarshaler = new ByteArrayValueMarshaler(); 
            static readonly DateTimeValueMarshaler dateTimeValueMarshaler = new DateTimeValueMarshaler(); 
            static readonly LargeIntegerValueMarshaler largeIntegerValueMarshaler = new LargeIntegerValueMarshaler();
            static readonly DnWithBinaryValueMarshaler dnWithBinaryValueMarshaler = new DnWithBinaryValueMarshaler(); 
            static readonly DnWithStringValueMarshaler dnWithStringValueMarshaler = new DnWithStringValueMarshaler();
            static readonly SortKeyValueMarshaler sortKeyValueMarshaler = new SortKeyValueMarshaler();
            static readonly VlvValueMarshaler vlvValueMarshaler = new VlvValueMarshaler();

            /// <summary>
            /// Maps a type tag to its marshaler. The six string tags share one marshaler, as do
            /// octet strings and security descriptors. Unknown tags throw
            /// InvalidEnumArgumentException.
            /// </summary>
            public static AdsValueMarshaler GetValueMarshaler(CachedAdsType adsType, Type providerSpecificType)
            {
                switch (adsType)
                {
                    case CachedAdsType.ADSTYPE_DN_STRING:
                    case CachedAdsType.ADSTYPE_CASE_EXACT_STRING:
                    case CachedAdsType.ADSTYPE_CASE_IGNORE_STRING:
                    case CachedAdsType.ADSTYPE_PRINTABLE_STRING:
                    case CachedAdsType.ADSTYPE_NUMERIC_STRING:
                    case CachedAdsType.ADSTYPE_OBJECT_CLASS:
                        return stringValueMarshaler;

                    case CachedAdsType.ADSTYPE_BOOLEAN:
                        return booleanValueMarshaler;

                    case CachedAdsType.ADSTYPE_INTEGER:
                        return integerValueMarshaler;

                    case CachedAdsType.ADSTYPE_OCTET_STRING:
                    case CachedAdsType.ADSTYPE_NT_SECURITY_DESCRIPTOR:
                        return byteArrayValueMarshaler;

                    // For provider-specific data, the caller's type hint chooses the marshaler;
                    // with no hint, or any other hint, the data is handled as a plain byte array.
                    case CachedAdsType.ADSTYPE_PROV_SPECIFIC:
                        if (providerSpecificType == typeof(AdsSortKey))
                        {
                            return sortKeyValueMarshaler;
                        }
                        else if (providerSpecificType == typeof(AdsVlv))
                        {
                            return vlvValueMarshaler;
                        }
                        else
                        {
                            return byteArrayValueMarshaler;
                        }

                    case CachedAdsType.ADSTYPE_UTC_TIME:
                        return dateTimeValueMarshaler;

                    case CachedAdsType.ADSTYPE_LARGE_INTEGER:
                        return largeIntegerValueMarshaler;

                    case CachedAdsType.ADSTYPE_DN_WITH_BINARY:
                        return dnWithBinaryValueMarshaler;

                    case CachedAdsType.ADSTYPE_DN_WITH_STRING:
                        return dnWithStringValueMarshaler;

                    default:
                        throw new InvalidEnumArgumentException(String.Format(
                            CultureInfo.CurrentCulture,
                            Adaxes.Adsi.Resources.Strings.ErrorInvalidEnumValueTemplate,
                            adsType,
                            typeof(CachedAdsType)));
                }
            }

            /// <summary>
            /// Builds a managed value from a native record without taking ownership of any of its
            /// buffers.
            /// </summary>
            public abstract AdsValue MarshalFromUnmanaged(ADSVALUE source);

            /// <summary>
            /// Returns a native record whose pointers, if any, refer to new task-allocator memory
            /// that FreeValueFields must release.
            /// </summary>
            public abstract ADSVALUE MarshalToUnmanaged(AdsValue source);

            /// <summary>
            /// Frees nested buffers only; the record itself lives in the caller's block.
            /// </summary>
            public abstract void FreeValueFields(ADSVALUE value);
        }

        class StringValueMarshaler : AdsValueMarshaler
        {
            /// <summary>
            /// Reads a null-terminated wide string from the pointer view.
            /// </summary>
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                return new AdsValue(
                    source.Type,
                    Marshal.PtrToStringUni(source.Pointer.Value));
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;
                // Throws if Value is not a string; the copied buffer is freed in FreeValueFields.
                result.Pointer.Value = Marshal.StringToCoTaskMemUni((string)source.Value);

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
                Marshal.FreeCoTaskMem(value.Pointer.Value);
            }
        }

        class BooleanValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                // Any nonzero first word counts as true.
                return new AdsValue(
                    source.Type,
                    source.Generic.A != 0);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                result.Generic.A = (bool)source.Value ? 1 : 0;

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
            }
        }

        class IntegerValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                return new AdsValue(
                    source.Type,
                    source.Generic.A);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                // Only the first word is used; the other three stay zero.
                result.Generic.A = (int)source.Value;

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
            }
        }

        class ByteArrayValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                // Copies Length bytes out of the native buffer; a Length of 0 gives an empty
                // array.
                var managedArray = new byte[source.OctetString.Length];
                Marshal.Copy(source.OctetString.Value, managedArray, 0, source.OctetString.Length);

                return new AdsValue(
                    source.Type,
                    managedArray);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var managedArray = (byte[])source.Value;
                var result = new ADSVALUE();
                result.Type = source.Type;

                result.OctetString.Length = managedArray.Length;
                // The buffer holds the bytes with no terminator, and Length records how many there
                // are.
                result.OctetString.Value = Marshal.AllocCoTaskMem(managedArray.Length * Marshal.SizeOf(typeof(byte)));
                Marshal.Copy(managedArray, 0, result.OctetString.Value, managedArray.Length);

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
                Marshal.FreeCoTaskMem(value.OctetString.Value);
            }
        }

        /// <summary>
        /// Time values pack two 16-bit fields into each word, low half first: (year, month), (day
        /// of week, day), (hour, minute), (second, millisecond).
        /// </summary>
        class DateTimeValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                var year = LowOfInt(source.Generic.A);
                var month = HighOfInt(source.Generic.A);

                // The low half of B holds the day of week, which DateTime works out on its own, so
                // it is ignored here.
                var day = HighOfInt(source.Generic.B);

                var hour = LowOfInt(source.Generic.C);
                var minute = HighOfInt(source.Generic.C);

                var second = LowOfInt(source.Generic.D);
                var millisecond = HighOfInt(source.Generic.D);

                return new AdsValue(
                    source.Type,
                    new DateTime(year, month, day, hour, minute, second, millisecond));
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                var value = (DateTime)source.Value;
                // Each field is shifted into the high half and added to the low one. For example,
                // hour 14 and minute 30 give C = (30 << 16) + 14 = 1966094.
                result.Generic.A = (value.Month << 16) + value.Year;
                result.Generic.B = (value.Day << 16) + (int)value.DayOfWeek;
                result.Generic.C = (value.Minute << 16) + value.Hour;
                result.Generic.D = (value.Millisecond << 16) + value.Second;

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
            }

            /// <summary>
            /// Returns bits 0–15 as an unsigned value, e.g. 1966094 gives 14.
            /// </summary>
            static ushort LowOfInt(int i)
            {
                return (ushort)(i & 0xFFFF);
            }

            /// <summary>
            /// Shifts right by 16 and masks, so sign extension from a negative word cannot leak
            /// into the result; 1966094 gives 30.
            /// </summary>
            static ushort HighOfInt(int i)
            {
                return (ushort)((i >> 16) & 0xFFFF);
            }
        }

        class LargeIntegerValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                // Word A is the low 32 bits and B the high 32. Casting A to uint stops sign
                // extension: with A = B = -1, 4294967295 + (-1 << 32) = -1.
                var value = (uint)source.Generic.A + ((long)source.Generic.B << 32);
                return new AdsValue(source.Type, value);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;
                var value = (long)source.Value;

                // Splits the value into low and high words; for -1, both words become -1.
                result.Generic.A = (int)(value & 0xFFFFFFFF);
                result.Generic.B = (int)(value >> 32);

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
            }
        }

        /// <summary>
        /// DN-with-binary data sits in a separately allocated block of three pointer-sized slots:
        /// the byte count (as Int32 in the first slot), a pointer to the bytes, and a pointer to a
        /// wide DN string.
        /// </summary>
        class DnWithBinaryValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                var ptrBase = source.Pointer.Value;
                var offset = 0;

                int length = Marshal.ReadInt32(ptrBase, offset);
                // The count takes up a whole pointer-sized slot, so the next slot begins at
                // IntPtr.Size and not at 4.
                offset += IntPtr.Size;

                var ptrBinaryValue = Marshal.ReadIntPtr(ptrBase, offset);
                offset += Marshal.SizeOf(typeof(IntPtr));

                var binaryValue = new byte[length];
                Marshal.Copy(ptrBinaryValue, binaryValue, 0, length);

                var ptrDnString = Marshal.ReadIntPtr(ptrBase, offset);
                var dnString = Marshal.PtrToStringUni(ptrDnString);

                var dn = new AdsDNWithBinaryStruct(binaryValue, dnString);
                return new AdsValue(source.Type, dn);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                var dn = (AdsDNWithBinaryStruct)source.Value;
                
                // One slot for the count and two for pointers: 24 bytes in a 64-bit process, 12 in
                // a 32-bit one.
                var ptrBase = Marshal.AllocCoTaskMem(
                      IntPtr.Size
                    + Marshal.SizeOf(typeof(IntPtr))
                    + Marshal.SizeOf(typeof(IntPtr)));

                var offset = 0;

                Marshal.WriteInt32(ptrBase, offset, dn.BinaryValue.Length);
                offset += IntPtr.Size;

                var ptrBinaryValue = Marshal.AllocCoTaskMem(dn.BinaryValue.Length * Marshal.SizeOf(typeof(byte)));
                Marshal.WriteIntPtr(ptrBase, offset, ptrBinaryValue);
                offset += Marshal.SizeOf(typeof(IntPtr));

                Marshal.Copy(dn.BinaryValue, 0, ptrBinaryValue, dn.BinaryValue.Length);

                var ptrDnString = Marshal.StringToCoTaskMemUni(dn.DnString);
                Marshal.WriteIntPtr(ptrBase, offset, ptrDnString);

                // The union keeps only the outer block; the two inner buffers can be reached
                // through it.
                result.Pointer.Value = ptrBase;

                return result;
            }

            /// <summary>
            /// Reads the two inner pointers using the same slot offsets as the writer, frees them,
            /// then frees the outer block last, because the pointers are read from it.
            /// </summary>
            public override void FreeValueFields(ADSVALUE value)
            {
                var ptrBase = value.Pointer.Value;
                var offset = IntPtr.Size;

                var ptrBinaryValue = Marshal.ReadIntPtr(ptrBase, offset);
                offset += Marshal.SizeOf(typeof(IntPtr));

                var ptrDnString = Marshal.ReadIntPtr(ptrBase, offset);

                Marshal.FreeCoTaskMem(ptrBinaryValue);
                Marshal.FreeCoTaskMem(ptrDnString);
                Marshal.FreeCoTaskMem(ptrBase);
            }
        }

        class DnWithStringValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                var dn = new AdsDNWithStringStruct();
                // Fills the existing dn object from native memory, so the marshaler copies its
                // string fields into managed strings.
                Marshal.PtrToStructure(source.Pointer.Value, dn);

                return new AdsValue(source.Type, dn);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                var dn = (AdsDNWithStringStruct)source.Value;
                // Block size is the marshaled size of the structure, found from the instance.
                var offset = Marshal.SizeOf<AdsDNWithStringStruct>(dn);
                var ptrToStructure = Marshal.AllocCoTaskMem(offset);

                result.Pointer.Value = ptrToStructure;

                // The marshaler allocates native copies of any string fields here;
                // DestroyStructure releases them in FreeValueFields.
                Marshal.StructureToPtr(dn, ptrToStructure, false);

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
                // Frees the fields the marshaler allocated, then the block itself; the other order
                // would read freed memory.
                Marshal.DestroyStructure(value.Pointer.Value, typeof(AdsDNWithStringStruct));
                Marshal.FreeCoTaskMem(value.Pointer.Value);
            }
        }

        class SortKeyValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                // The octet view points to a native sort key whose wide strings are copied into
                // managed strings.
                var key = (ADS_SORT_KEY)Marshal.PtrToStructure(source.OctetString.Value, typeof(ADS_SORT_KEY));
                var result = new AdsSortKey
                {
                    AttributeType = key.AttributeType,
                    Reserved = key.Reserved,
                    ReverseOrder = key.ReverseOrder != 0
                };

                return new AdsValue(source.Type, result);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                var key = (AdsSortKey)source.Value;
                var resultKey = new ADS_SORT_KEY
                {
                    AttributeType = key.AttributeType,
                    Reserved = key.Reserved,
                    ReverseOrder = (byte)(key.ReverseOrder ? 1 : 0)
                };

                // Length reports the size of the structure, not the size of the strings it points
                // to.
                int size = Marshal.SizeOf(typeof(ADS_SORT_KEY));
                var mem = Marshal.AllocCoTaskMem(size);
                Marshal.StructureToPtr(resultKey, mem, false);

                result.OctetString.Value = mem;
                result.OctetString.Length = size;

                return result;
            }

            public override void FreeValueFields(ADSVALUE value)
            {
                // DestroyStructure releases the two marshaled strings before the block is freed.
                Marshal.DestroyStructure(value.OctetString.Value, typeof(ADS_SORT_KEY));
                Marshal.FreeCoTaskMem(value.OctetString.Value);
            }
        }

        class VlvValueMarshaler : AdsValueMarshaler
        {
            public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
            {
                // Target is read as a wide string. A zero context pointer or a zero length gives a
                // null ContextID, not an empty array.
                var vlv = (ADS_VLV)Marshal.PtrToStructure(source.OctetString.Value, typeof(ADS_VLV));
                var result = new AdsVlv();
                result.BeforeCount = vlv.BeforeCount;
                result.AfterCount = vlv.AfterCount;
                result.Offset = vlv.Offset;
                result.ContentCount = vlv.ContentCount;
                result.Target = Marshal.PtrToStringUni(vlv.Target);

                if (vlv.ContextID == IntPtr.Zero || vlv.ContextIDLength == 0)
                {
                    result.ContextID = null;
                }
                else
                {
                    result.ContextID = new byte[vlv.ContextIDLength];
                    Marshal.Copy(vlv.ContextID, result.ContextID, 0, vlv.ContextIDLength);
                }

                return new AdsValue(source.Type, result);
            }

            public override ADSVALUE MarshalToUnmanaged(AdsValue source)
            {
                var result = new ADSVALUE();
                result.Type = source.Type;

                var vlv = (AdsVlv)source.Value;
                var resultVlv = new ADS_VLV();
                resultVlv.BeforeCount = vlv.BeforeCount;
                resultVlv.AfterCount = vlv.AfterCount;
                resultVlv.Offset = vlv.Offset;
                resultVlv.ContentCount = vlv.ContentCount;
                resultVlv.Target = Marshal.StringToCoTaskMemUni(vlv.Target);

                // Null and empty context ids both become a zero pointer with length 0, which
                // matches what MarshalFromUnmanaged reads back as null.
                if (vlv.ContextID == null || vlv.ContextID.Length == 0)
                {
                    resultVlv.ContextID = IntPtr.Zero;
                    resultVlv.ContextIDLength = 0;
                }
                else
                {
                    resultVlv.ContextIDLength = vlv.ContextID.Length;
                    resultVlv.ContextID = Marshal.AllocCoTaskMem(resultVlv.ContextIDLength);
                    Marshal.Copy(vlv.ContextID, 0, resultVlv.ContextID, resultVlv.ContextIDLength);
                }

                int size = Marshal.SizeOf(typeof(ADS_VLV));
                var mem = Marshal.AllocCoTaskMem(size);
                Marshal.StructureToPtr(resultVlv, mem, false);

                result.OctetString.Length = size;
                result.OctetString.Value = mem;

                return result;
            }

            /// <summary>
            /// Frees the hand-allocated target string and context bytes read from the block, then
            /// the block itself.
            /// </summary>
            public override void FreeValueFields(ADSVALUE value)
            {
                var vlv = (ADS_VLV)Marshal.PtrToStructure(value.OctetString.Value, typeof(ADS_VLV));
                Marshal.FreeCoTaskMem(vlv.Target);
                Marshal.FreeCoTaskMem(vlv.ContextID);
                Marshal.DestroyStructure(value.OctetString.Value, typeof(ADS_VLV));
                Marshal.FreeCoTaskMem(value.OctetString.Value);
            }
        }

        #endregion

        /// <summary>
        /// Only the sort and VLV preferences carry structured provider-specific values; any other
        /// preference gives null, so byte-array handling is used.
        /// </summary>
        static Type GetProviderSpecificType(ADM_SEARCHPREF_ENUM searchPref)
        {
            if (searchPref == ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_SORT_ON)
            { 
                return typeof(AdsSortKey);
            }

            if (searchPref == ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_VLV)
            {
                return typeof(AdsVlv);
            }

            return null;
        }

        /// <summary>
        /// Only a column whose name equals this fixed name, ignoring case, is decoded as a VLV
        /// structure; any other name gives null.
        /// </summary>
        static Type GetProviderSpecificType(string propertyName)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "fc8cb04d-311d-406c-8cb9-1ae8b843b419"))
            {
                return typeof(AdsVlv);
            }

            return null;
        }

        /// <summary>
        /// Pointer arithmetic through Int64 works in both 32- and 64-bit processes; an offset of 0
        /// returns the pointer unchanged.
        /// </summary>
        static IntPtr AdvanceIntPtr(IntPtr ptr, int offset)
        {
            if (offset == 0)
            {
                return ptr;
            }

            return new IntPtr(ptr.ToInt64() + offset);
        }
    }
}

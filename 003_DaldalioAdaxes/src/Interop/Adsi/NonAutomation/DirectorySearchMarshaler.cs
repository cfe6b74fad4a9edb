/*
 * Converts ADSI search preferences, search columns and their values between managed objects and
 * native structures held in CoTaskMem memory. The public methods walk arrays of native structs by
 * stepping a pointer by Marshal.SizeOf of the element type. Each ADSVALUE goes to a marshaler
 * chosen by its ADS type and, for provider-specific values, by a type inferred from the search
 * preference or the column name. The To and Write paths allocate with CoTaskMem, and the matching
 * Free methods walk the same layout to release nested strings and buffers before the outer block.
 * The From paths copy into managed objects and leave the native memory untouched.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
	internal static class DirectorySearchMarshaler
	{
		/// <summary>
		/// Copies numPrefs consecutive native entries starting at ptr into a new managed array; the
		/// native block is only read, so whoever allocated it still frees it. A zero pointer gives
		/// null rather than an empty array.
		/// </summary>
		public static AdsSearchPrefInfo[] MarshalSearchPreferencesFromUnmanaged(IntPtr ptr, int numPrefs)
		{
			if(ptr == IntPtr.Zero) return null;

			// The stride between entries is the marshaled size of one ADS_SEARCHPREF_INFO, so the
			// pointer walk depends on that struct's padding fields staying in place.
			int szSearchPrefInfo = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));

			AdsSearchPrefInfo[] results = new AdsSearchPrefInfo[numPrefs];
			IntPtr current = ptr;
			for (int i = 0; i < numPrefs; i++)
			{
				ADS_SEARCHPREF_INFO asPrefInfo = (ADS_SEARCHPREF_INFO)Marshal.PtrToStructure(current, typeof(ADS_SEARCHPREF_INFO));
				results[i] = ConvertSearchPrefInfo(asPrefInfo);
				current = AdvanceIntPtr(current, szSearchPrefInfo);
			}

			return results;
		}

		public static IntPtr MarshalSearchPreferencesToUnmanaged(AdsSearchPrefInfo[] searchPrefs)
		{
			if(searchPrefs == null) return IntPtr.Zero;

			int siz = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO)) * searchPrefs.Length;

			// The caller owns this block and its nested allocations and should release it with
			// FreeSearchPreferences, passing the same count as searchPrefs.Length.
			IntPtr result = Marshal.AllocCoTaskMem(siz);

			WriteSearchPreferencesToUnmanaged(searchPrefs, result);

			return result;
		}

		/// <summary>
		/// Writes into memory the caller already holds, which must have room for source.Length
		/// entries; nothing is allocated for the array itself, but each value may allocate nested
		/// CoTaskMem buffers.
		/// </summary>
		public static void WriteSearchPreferencesToUnmanaged(AdsSearchPrefInfo[] source, IntPtr ptrDestination)
		{
			if(source == null) throw new ArgumentNullException("source");

			int szSearchPrefInfo = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));

			IntPtr current = ptrDestination;
			for (int i = 0; i < source.Length; i++)
			{
				// fDeleteOld is false, so whatever was at the destination is overwritten without
				// being released.
				Marshal.StructureToPtr(ConvertSearchPrefInfo(source[i]), current, false);
				current = AdvanceIntPtr(current, szSearchPrefInfo);
			}
		}

		/// <summary>
		/// Overwrites only the Status field of each native entry and leaves the marshaled values
		/// and their buffers as they are, so destination must already hold at least source.Length
		/// entries.
		/// </summary>
		public static void UpdateSearchPreferencesStatus(AdsSearchPrefInfo[] source, IntPtr destination)
		{
			IntPtr currentDest = destination;
			int szPrefInfo = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
			// Status follows the preference enum, its padding int and the whole ADSVALUE, so the
			// offset is 8 bytes plus the marshaled size of ADSVALUE; changing either struct's
			// layout moves it.
			int offsetToStatus = Marshal.SizeOf(typeof(int)) + // ADM_SEARCHPREF_ENUM
				Marshal.SizeOf(typeof(int)) + // pad
				Marshal.SizeOf(typeof(ADSVALUE)); // value
			for (int i = 0; i < source.Length; i++)
			{
				Marshal.WriteInt32(currentDest, offsetToStatus, (int)source[i].Status);

				currentDest = AdvanceIntPtr(currentDest, szPrefInfo);
			}
		}

		/// <summary>
		/// Reads each entry back so it can free that value's nested buffers with the marshaler for
		/// its type. It then frees the array block itself, so it only suits memory built by this
		/// class with CoTaskMem.
		/// </summary>
		public static void FreeSearchPreferences(IntPtr structures, int numPreferences)
		{
			if(structures == IntPtr.Zero) return;

			int szSearchPrefInfo = Marshal.SizeOf(typeof(ADS_SEARCHPREF_INFO));
			IntPtr current = structures;
			for (int i = 0; i < numPreferences; i++)
			{
				ADS_SEARCHPREF_INFO info = (ADS_SEARCHPREF_INFO)Marshal.PtrToStructure(current, typeof(ADS_SEARCHPREF_INFO));
				// Sort and VLV preferences carry provider-specific values whose nested layout
				// differs from a plain byte buffer, so the preference decides how the value is
				// freed.
				Type providerSpecificType = GetProviderSpecificType(info.SearchPref);
				FreeAdsValueFields(info.Value, providerSpecificType);

				// advance
				current = AdvanceIntPtr(current, szSearchPrefInfo);
			}
			Marshal.FreeCoTaskMem(structures);
		}

		/// <summary>
		/// Produces a fully managed copy of one native column; the native column and its values
		/// stay allocated.
		/// </summary>
		public static AdsSearchColumn MarshalSearchColumnFromUnmanaged(IntPtr source)
		{
			if(source == IntPtr.Zero) return null;

			AdsSearchColumn output = new AdsSearchColumn();

			// from unmanaged
			ADS_SEARCH_COLUMN asColumn = (ADS_SEARCH_COLUMN)Marshal.PtrToStructure(source, typeof(ADS_SEARCH_COLUMN));

			// marshal name
			output.AttributeName = Marshal.PtrToStringUni(asColumn.AttributeName);

			// remember type
			output.AdsType = asColumn.AdsType;

			// marshal values
			if(asColumn.Values == IntPtr.Zero || asColumn.NumValues == 0)
			{
				// A missing pointer or a zero count both yield a null Values array, never an empty
				// one.
				output.Values = null;
			}
			else
			{
				int szAdsValue = Marshal.SizeOf(typeof(ADSVALUE));
				IntPtr current = asColumn.Values;
				output.Values = new AdsValue[asColumn.NumValues];
				for (int i = 0; i < asColumn.NumValues; i++)
				{
					ADSVALUE adsValue = (ADSVALUE)Marshal.PtrToStructure(current, typeof(ADSVALUE));
					// The provider-specific type comes from the column name, so only a column with
					// the special name is read as a VLV value; other provider-specific columns
					// become byte arrays.
					output.Values[i] = ConvertAdsValue(adsValue, GetProviderSpecificType(output.AttributeName));
					current = AdvanceIntPtr(current, szAdsValue);
				}
			}

			return output;
		}

		/// <summary>
		/// Zeroing every byte leaves a null name, null values and a zero count. FreeAdsColumnFields
		/// on a block that was never written then frees a null name and returns before touching
		/// values.
		/// </summary>
		public static IntPtr AllocateMemoryForEmptyAdsSearchColumn()
		{
			int size = Marshal.SizeOf(typeof(ADS_SEARCH_COLUMN));

			IntPtr result = Marshal.AllocCoTaskMem(size);

			for(int i = 0; i < size; i++)
			{
				Marshal.WriteByte(result, i, 0);
			}

			return result;
		}

		/// <summary>
		/// Allocates a new name string and a new value array with nested buffers, then copies the
		/// column struct over destination without releasing what was there. Any earlier column at
		/// that address should be freed with FreeAdsColumnFields first.
		/// </summary>
		public static void WriteAdsColumnToUnmanaged(AdsSearchColumn source, IntPtr destination)
		{
			if(source == null) throw new ArgumentNullException("source");

			// convert to unmanaged
			ADS_SEARCH_COLUMN asColumn = new ADS_SEARCH_COLUMN();
			// The name is copied into CoTaskMem, which is why FreeAdsColumnFields frees
			// AttributeName.
			asColumn.AttributeName = Marshal.StringToCoTaskMemUni(source.AttributeName);
			asColumn.AdsType = source.AdsType;
			// Null and empty value arrays are both written as a null pointer with zero count, and
			// read back as null by MarshalSearchColumnFromUnmanaged.
			if(source.Values == null || source.Values.Length == 0)
			{
				asColumn.Values = IntPtr.Zero;
				asColumn.NumValues = 0;
			}
			else
			{
				asColumn.NumValues = source.Values.Length;
				int szAdsValue = Marshal.SizeOf(typeof(ADSVALUE));
				// One contiguous block holds all ADSVALUE entries; each value's own buffers are
				// allocated separately by its marshaler.
				asColumn.Values = Marshal.AllocCoTaskMem(szAdsValue * asColumn.NumValues);
				IntPtr current = asColumn.Values;
				for (int i = 0; i < source.Values.Length; i++)
				{
					ADSVALUE asValue = ConvertAdsValue(source.Values[i], GetProviderSpecificType(source.AttributeName));
					Marshal.StructureToPtr(asValue, current, false);
					current = AdvanceIntPtr(current, szAdsValue);
				}
			}

			// blit
			Marshal.StructureToPtr(asColumn, destination, false);
		}

		/// <summary>
		/// Frees the nested fields and then the column block itself, so it pairs with
		/// AllocateMemoryForEmptyAdsSearchColumn followed by WriteAdsColumnToUnmanaged.
		/// </summary>
		public static void FreeAdsColumn(IntPtr ptr)
		{
			if(ptr == IntPtr.Zero) return;

			FreeAdsColumnFields(ptr);

			Marshal.FreeCoTaskMem(ptr);
		}

		/// <summary>
		/// Frees what a column points to but not the column block, so the block can be reused or
		/// freed by FreeAdsColumn.
		/// </summary>
		public static void FreeAdsColumnFields(IntPtr ptr)
		{
			if(ptr == IntPtr.Zero) return;

			ADS_SEARCH_COLUMN asColumn = (ADS_SEARCH_COLUMN)Marshal.PtrToStructure(ptr, typeof(ADS_SEARCH_COLUMN));

			// Free name
			string name = Marshal.PtrToStringUni(asColumn.AttributeName);
			// The name was copied to a managed string above because the provider-specific type
			// lookup for the values still needs it after this free.
			Marshal.FreeCoTaskMem(asColumn.AttributeName);

			// No values means nothing more was allocated, so only the name needed freeing.
			if(asColumn.Values == IntPtr.Zero || asColumn.NumValues == 0) return; 

			// free values
			int szAdsValue = Marshal.SizeOf(typeof(ADSVALUE));
			IntPtr current = asColumn.Values;
			for (int i = 0; i < asColumn.NumValues; i++)
			{
				ADSVALUE adsValue = (ADSVALUE)Marshal.PtrToStructure(current, typeof(ADSVALUE));
				FreeAdsValueFields(adsValue, GetProviderSpecificType(name));
				current = AdvanceIntPtr(current, szAdsValue);
			}
			// The value array block goes last, after each element's nested buffers have been freed
			// through it.
			Marshal.FreeCoTaskMem(asColumn.Values);
		}

		/// <summary>
		/// Native-to-managed form of a preference; the preference enum picks the provider-specific
		/// type used to read the value.
		/// </summary>
		private static AdsSearchPrefInfo ConvertSearchPrefInfo(ADS_SEARCHPREF_INFO source)
		{
			return new AdsSearchPrefInfo
			{
				SearchPreference = source.SearchPref,
				Value = ConvertAdsValue(source.Value, GetProviderSpecificType(source.SearchPref)),
				Status = source.Status
			};
		}
		/// <summary>
		/// Managed-to-native counterpart; the value marshaler may allocate nested CoTaskMem buffers
		/// that FreeSearchPreferences later releases.
		/// </summary>
		private static ADS_SEARCHPREF_INFO ConvertSearchPrefInfo(AdsSearchPrefInfo source)
		{
			return new ADS_SEARCHPREF_INFO
			{
				SearchPref = source.SearchPreference,
				Value = ConvertAdsValue(source.Value, GetProviderSpecificType(source.SearchPreference)),
				Status = source.Status
			};
		}
		private static AdsValue ConvertAdsValue(ADSVALUE source, Type providerSpecificType)
		{
			return AdsValueMarshaler.GetValueMarshaler(source.Type, providerSpecificType).MarshalFromUnmanaged(source);
		}
		private static ADSVALUE ConvertAdsValue(AdsValue source, Type providerSpecificType)
		{
			return AdsValueMarshaler.GetValueMarshaler(source.Type, providerSpecificType).MarshalToUnmanaged(source);
		}
		private static void FreeAdsValueFields(ADSVALUE value, Type providerSpecificType)
		{
			AdsValueMarshaler.GetValueMarshaler(value.Type, providerSpecificType).FreeValueFields(value);
		}

		/// <summary>
		/// Only the sort and VLV preferences map to a structured type; every other preference
		/// returns null, so a provider-specific value there is treated as raw bytes.
		/// </summary>
		private static Type GetProviderSpecificType(ADM_SEARCHPREF_ENUM searchPref)
		{
			if(searchPref == ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_SORT_ON)
			{
				return typeof(AdsSortKey);
			}
			if(searchPref == ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_VLV)
			{
				return typeof(AdsVlv);
			}
			return null;
		}

		private static Type GetProviderSpecificType(string propertyName)
		{
			// Only a column name equal to this fixed identifier string, compared ordinally and
			// ignoring case, is read as VLV data; any other name, or null, yields null.
			if(StringComparer.OrdinalIgnoreCase.Equals(propertyName, "fc8cb04d-311d-406c-8cb9-1ae8b843b419"))
			{
				return typeof(AdsVlv);
			}
			return null;
		}

		/// <summary>
		/// Pointer arithmetic goes through a 64-bit integer so the same code works for 32-bit and
		/// 64-bit pointers.
		/// </summary>
		private static IntPtr AdvanceIntPtr(IntPtr ptr, int offset)
		{
			if(offset == 0) return ptr;
			return new IntPtr(ptr.ToInt64() + offset);
		}

		private abstract class AdsValueMarshaler
		{
			/// <summary>
			/// Maps an ADS type to one shared, stateless marshaler instance. Several string types
			/// share one marshaler, and octet strings and security descriptors share the byte-array
			/// one.
			/// </summary>
			public static AdsValueMarshaler GetValueMarshaler(ADSTYPEENUM adsType, Type providerSpecificType)
			{
				switch(adsType)
				{
					case ADSTYPEENUM.ADSTYPE_DN_STRING:
					case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
					case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
					case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
					case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
					case ADSTYPEENUM.ADSTYPE_OBJECT_CLASS:
						return stringValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_BOOLEAN:
						return booleanValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_INTEGER:
						return integerValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_OCTET_STRING:
					case ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR:
						return byteArrayValueMarshaler;
					// A provider-specific value is decoded as a sort key or VLV only when the
					// caller supplied that type; with null it falls back to the byte-array
					// marshaler.
					case ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC:
						if(providerSpecificType == typeof(AdsSortKey))
						{
							return sortKeyValueMarshaler;
						}
						if(providerSpecificType == typeof(AdsVlv))
						{
							return vlvValueMarshaler;
						}
						return byteArrayValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_UTC_TIME:
						return dateTimeValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
						return largeIntegerValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY:
						return dnWithBinaryValueMarshaler;
					case ADSTYPEENUM.ADSTYPE_DN_WITH_STRING:
						return dnWithStringValueMarshaler;

					// Any ADS type not listed here, such as an unhandled enum value, stops
					// marshaling with an exception instead of guessing a layout.
					default:
						throw new InvalidEnumArgumentException(
							string.Format(
								CultureInfo.CurrentCulture, Strings.ErrorInvalidEnumValueTemplate,
								adsType, typeof(ADSTYPEENUM)));
				}
			}

			/// <summary>
			/// The instances hold no state, so one static instance of each is shared by every
			/// conversion.
			/// </summary>
			private static readonly StringValueMarshaler stringValueMarshaler = new StringValueMarshaler();
			private static readonly BooleanValueMarshaler booleanValueMarshaler = new BooleanValueMarshaler();
			private static readonly IntegerValueMarshaler integerValueMarshaler = new IntegerValueMarshaler();
			private static readonly ByteArrayValueMarshaler byteArrayValueMarshaler = new ByteArrayValueMarshaler();
			private static readonly DateTimeValueMarshaler dateTimeValueMarshaler = new DateTimeValueMarshaler();
			private static readonly LargeIntegerValueMarshaler largeIntegerValueMarshaler = new LargeIntegerValueMarshaler();
			private static readonly DnWithBinaryValueMarshaler dnWithBinaryValueMarshaler = new DnWithBinaryValueMarshaler();
			private static readonly DnWithStringValueMarshaler dnWithStringValueMarshaler = new DnWithStringValueMarshaler();
			private static readonly SortKeyValueMarshaler sortKeyValueMarshaler = new SortKeyValueMarshaler();
			private static readonly VlvValueMarshaler vlvValueMarshaler = new VlvValueMarshaler();

			/// <summary>
			/// Each subclass implements three matching operations on the same union view: read into
			/// managed data, build native data, and free only what its MarshalToUnmanaged allocated
			/// inside the ADSVALUE.
			/// </summary>
			public abstract AdsValue MarshalFromUnmanaged(ADSVALUE source);
			public abstract ADSVALUE MarshalToUnmanaged(AdsValue source);
			public abstract void FreeValueFields(ADSVALUE value);
		}

		private class StringValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The value's pointer view holds the address of a UTF-16 string, which is copied
				// into a new managed string.
				string val = Marshal.PtrToStringUni(source.Pointer.Value);
				return new AdsValue(source.Type, val);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;
				// The string is copied into CoTaskMem, and FreeValueFields releases exactly that
				// pointer.
				result.Pointer.Value = Marshal.StringToCoTaskMemUni((string)source.Value);
				return result;
			}
			
			public override void FreeValueFields(ADSVALUE value)
			{
				Marshal.FreeCoTaskMem(value.Pointer.Value);
			}
		}
		private class BooleanValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// Any nonzero integer reads as true; writing stores exactly 1 or 0.
				bool val = source.Generic.A != 0;
				return new AdsValue(source.Type, val);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;
				result.Generic.A = (bool)source.Value? 1 : 0;
				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
			}
		}
		private class IntegerValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				int val = source.Generic.A;
				return new AdsValue(source.Type, val);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;
				result.Generic.A = (int)source.Value;
				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
			}
		}
		private class ByteArrayValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The octet view supplies both the byte count and the buffer address, and the
				// bytes are copied so the native buffer may be freed afterwards.
				byte[] val = new byte[source.OctetString.Length];
				Marshal.Copy(source.OctetString.Value, val, 0, source.OctetString.Length);
				return new AdsValue(source.Type, val);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				byte[] val = (byte[])source.Value;
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;
				result.OctetString.Length = val.Length;
				// Byte size is one per element, so the buffer holds exactly val.Length bytes for
				// the copy below.
				result.OctetString.Value = Marshal.AllocCoTaskMem(val.Length * Marshal.SizeOf(typeof(byte)));
				Marshal.Copy(val, 0, result.OctetString.Value, val.Length);

				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
				Marshal.FreeCoTaskMem(value.OctetString.Value);
			}
		}
		private class DateTimeValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The four ints hold eight 16-bit halves: A is year and month, B is day of week
				// and day, C is hour and minute, D is second and millisecond, low half first. Day
				// of week is skipped on read since DateTime derives it.
				ushort year = LowOfInt(source.Generic.A);
				ushort month = HighOfInt(source.Generic.A);
				ushort day = HighOfInt(source.Generic.B);
				ushort hrs = LowOfInt(source.Generic.C);
				ushort min = HighOfInt(source.Generic.C);
				ushort sec = LowOfInt(source.Generic.D);
				ushort msec = HighOfInt(source.Generic.D);
				// The result has DateTimeKind.Unspecified; values outside DateTime's ranges make
				// this constructor throw.
				return new AdsValue(source.Type, new DateTime(year, month, day, hrs, min, sec, msec));
			}
			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;

				DateTime dt = (DateTime)source.Value;
				// Each pair puts the second field in the high 16 bits. For example, minute 5 and
				// hour 14 give C = 5 * 65536 + 14 = 327694, which LowOfInt and HighOfInt split
				// back into 14 and 5.
				result.Generic.A = (dt.Month << 16) + dt.Year;
				result.Generic.B = (dt.Day << 16) + (int)dt.DayOfWeek;
				result.Generic.C = (dt.Minute << 16) + dt.Hour;
				result.Generic.D = (dt.Millisecond << 16) + dt.Second;

				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
			}

			static ushort LowOfInt(int i)
			{
				return (ushort)(i & 0xFFFF);
			}
			static ushort HighOfInt(int i)
			{
				return (ushort)(i >> 16 & 0xFFFF);
			}
		}
		private class LargeIntegerValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The low word is cast through uint so its top bit is not sign-extended. For -1, A
				// and B are both -1, and (uint)-1 = 4294967295 plus (-1 << 32) = -4294967296 gives
				// back -1.
				long val = (long)(uint)source.Generic.A + ((long)source.Generic.B << 32);
				return new AdsValue(source.Type, val);
			}
			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				long val = (long)source.Value;

				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;
				result.Generic.A = (int)(val & 0xFFFFFFFF);
				// An arithmetic right shift keeps the sign, so negative values store their upper
				// word intact.
				result.Generic.B = (int)(val >> 32);

				return result;
			}
			public override void FreeValueFields(ADSVALUE value)
			{
			}
		}
		private class DnWithBinaryValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The native block is laid out as an int length padded to pointer size, then a pointer to the bytes, then
				// a pointer to a UTF-16 DN string. MarshalToUnmanaged and FreeValueFields step
				// through the same offsets, so all three must change together.
				IntPtr p = source.Pointer.Value;

				int offset = 0;
				int length = Marshal.ReadInt32(p, offset);
				offset += Marshal.SizeOf(typeof(IntPtr));
				IntPtr binaryValue = Marshal.ReadIntPtr(p, offset);
				offset += Marshal.SizeOf(typeof(IntPtr));
				byte[] binary = new byte[length];
				Marshal.Copy(binaryValue, binary, 0, length);
				string str = Marshal.PtrToStringUni(Marshal.ReadIntPtr(p, offset));

				AdsDNWithBinaryStruct value = new AdsDNWithBinaryStruct(binary, str);

				return new AdsValue(source.Type, value);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;

				AdsDNWithBinaryStruct dnWithBinaryValue = (AdsDNWithBinaryStruct)source.Value;

				// Three pointer-sized slots are allocated even though the first holds only an int
				// length, matching the offsets used when reading and freeing.
				IntPtr p = Marshal.AllocCoTaskMem(
					Marshal.SizeOf(typeof(IntPtr)) +
					Marshal.SizeOf(typeof(IntPtr)) +
					Marshal.SizeOf(typeof(IntPtr)));

				int offset = 0;
				Marshal.WriteInt32(p, offset, dnWithBinaryValue.BinaryValue.Length);
				offset += Marshal.SizeOf(typeof(IntPtr));
				// The bytes and the DN string each get their own CoTaskMem block, so freeing takes
				// three frees in total.
				IntPtr ptrBinaryValue = Marshal.AllocCoTaskMem(dnWithBinaryValue.BinaryValue.Length * Marshal.SizeOf(typeof(byte)));
				Marshal.WriteIntPtr(p, offset, ptrBinaryValue);
				offset += Marshal.SizeOf(typeof(IntPtr));
				Marshal.Copy(dnWithBinaryValue.BinaryValue, 0, ptrBinaryValue, dnWithBinaryValue.BinaryValue.Length);

				IntPtr ptrDnString = Marshal.StringToCoTaskMemUni(dnWithBinaryValue.DnString);
				Marshal.WriteIntPtr(p, offset, ptrDnString);

				result.Pointer.Value = p;

				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
				IntPtr p = value.Pointer.Value;
				// The length slot is skipped. The byte buffer, the string and finally the outer
				// block are freed in that order, since the first two addresses are read from
				// inside it.
				IntPtr ptrBinaryValue = AdvanceIntPtr(p, Marshal.SizeOf(typeof(IntPtr)));
				IntPtr binaryValue = Marshal.ReadIntPtr(ptrBinaryValue);
				IntPtr ptrDnString = AdvanceIntPtr(ptrBinaryValue, Marshal.SizeOf(typeof(IntPtr)));

				// Free binary value
				Marshal.FreeCoTaskMem(binaryValue);

				// Free string value
				IntPtr dnString = Marshal.ReadIntPtr(ptrDnString);
				Marshal.FreeCoTaskMem(dnString);

				// Free struct
				Marshal.FreeCoTaskMem(p);
			}
		}
		private class DnWithStringValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				AdsDNWithStringStruct value = new AdsDNWithStringStruct();
				// The native struct is copied into the existing instance in place, so the value
				// wrapped below is that filled object.
				Marshal.PtrToStructure(source.Pointer.Value, value);

				return new AdsValue(source.Type, value);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;

				AdsDNWithStringStruct dnWithStringValue = (AdsDNWithStringStruct)source.Value;
				// The block is sized from the managed instance's marshaled size, and
				// StructureToPtr then writes its fields, including any marshaled strings, into it.
				IntPtr ptrResult = Marshal.AllocCoTaskMem(Marshal.SizeOf(dnWithStringValue));
				result.Pointer.Value = ptrResult;
				Marshal.StructureToPtr(dnWithStringValue, ptrResult, false);

				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
				// DestroyStructure releases the nested marshaled fields written by StructureToPtr,
				// which must happen before the outer block is freed.
				Marshal.DestroyStructure(value.Pointer.Value, typeof(AdsDNWithStringStruct));
				Marshal.FreeCoTaskMem(value.Pointer.Value);
			}
		}
		private class SortKeyValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The sort key is stored behind the octet view's pointer; its two LPWStr fields
				// become managed strings and the reverse flag is read as nonzero.
				ADS_SORT_KEY key = (ADS_SORT_KEY)Marshal.PtrToStructure(source.OctetString.Value, typeof(ADS_SORT_KEY));
				AdsSortKey value = new AdsSortKey();
				value.AttributeType = key.AttributeType;
				value.Reserved = key.Reserved;
				value.ReverseOrder = key.ReverseOrder != 0;

				return new AdsValue(source.Type, value);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;

				AdsSortKey value = (AdsSortKey)source.Value;
				ADS_SORT_KEY key = new ADS_SORT_KEY();
				key.AttributeType = value.AttributeType;
				key.Reserved = value.Reserved;
				// The reverse-order flag is stored as a single byte, 1 or 0, matching the byte
				// field of ADS_SORT_KEY.
				key.ReverseOrder = value.ReverseOrder ? (byte)1 : (byte)0;

				int size = Marshal.SizeOf(typeof(ADS_SORT_KEY));
				IntPtr ptr = Marshal.AllocCoTaskMem(size);
				Marshal.StructureToPtr(key, ptr, false);
				result.OctetString.Value = ptr;
				result.OctetString.Length = size;

				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
				// DestroyStructure frees the two LPWStr strings that StructureToPtr allocated,
				// then the key block itself is freed.
				Marshal.DestroyStructure(value.OctetString.Value, typeof(ADS_SORT_KEY));
				Marshal.FreeCoTaskMem(value.OctetString.Value);
			}
		}
		private class VlvValueMarshaler : AdsValueMarshaler
		{
			public override AdsValue MarshalFromUnmanaged(ADSVALUE source)
			{
				// The VLV struct is read from behind the octet view's pointer; Target and
				// ContextID are raw pointers, so both are copied out by hand.
				ADS_VLV vlv = (ADS_VLV)Marshal.PtrToStructure(source.OctetString.Value, typeof(ADS_VLV));
				AdsVlv value = new AdsVlv();
				value.BeforeCount = vlv.BeforeCount;
				value.AfterCount = vlv.AfterCount;
				value.Offset = vlv.Offset;
				value.ContentCount = vlv.ContentCount;
				value.Target = Marshal.PtrToStringUni(vlv.Target);
				// A null context pointer or a zero length both give a null ContextID, never an
				// empty array.
				if(vlv.ContextID == IntPtr.Zero || vlv.ContextIDLength == 0)
				{
					value.ContextID = null;
				}
				else
				{
					value.ContextID = new byte[vlv.ContextIDLength];
					Marshal.Copy(vlv.ContextID, value.ContextID, 0, vlv.ContextIDLength);
				}

				return new AdsValue(source.Type, value);
			}

			public override ADSVALUE MarshalToUnmanaged(AdsValue source)
			{
				ADSVALUE result = new ADSVALUE();
				result.Type = source.Type;

				AdsVlv value = (AdsVlv)source.Value;
				ADS_VLV vlv = new ADS_VLV();
				vlv.BeforeCount = value.BeforeCount;
				vlv.AfterCount = value.AfterCount;
				vlv.Offset = value.Offset;
				vlv.ContentCount = value.ContentCount;
				vlv.Target = Marshal.StringToCoTaskMemUni(value.Target);
				// Null and empty context IDs are both stored as a null pointer with zero length;
				// freeing a null CoTaskMem pointer does nothing, so FreeValueFields needs no
				// special case.
				if(value.ContextID == null || value.ContextID.Length == 0)
				{
					vlv.ContextID = IntPtr.Zero;
					vlv.ContextIDLength = 0;
				}
				else
				{
					vlv.ContextIDLength = value.ContextID.Length;
					vlv.ContextID = Marshal.AllocCoTaskMem(vlv.ContextIDLength);
					Marshal.Copy(value.ContextID, 0, vlv.ContextID, vlv.ContextIDLength);
				}

				int size = Marshal.SizeOf(typeof(ADS_VLV));
				IntPtr ptr = Marshal.AllocCoTaskMem(size);
				Marshal.StructureToPtr(vlv, ptr, false);
				result.OctetString.Length = size;
				result.OctetString.Value = ptr;

				return result;
			}

			public override void FreeValueFields(ADSVALUE value)
			{
				// Target and ContextID are IntPtr fields that StructureToPtr did not allocate, so
				// they are freed explicitly from a copy of the struct before the outer block.
				ADS_VLV vlv = (ADS_VLV)Marshal.PtrToStructure(value.OctetString.Value, typeof(ADS_VLV));
				Marshal.FreeCoTaskMem(vlv.Target);
				Marshal.FreeCoTaskMem(vlv.ContextID);

				Marshal.DestroyStructure(value.OctetString.Value, typeof(ADS_VLV));
				Marshal.FreeCoTaskMem(value.OctetString.Value);
			}
		}
		/// <summary>
		/// Four ints cover the same 16 bytes as the other union views and are used for booleans,
		/// integers, packed times and large integers.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		internal struct AdsValueGeneric
		{
			public int A;
			public int B;
			public int C;
			public int D;
		}
		[Serializable, StructLayout(LayoutKind.Sequential)]
		internal struct AdsValueOctetString
		{
			public int Length;
			public IntPtr Value;
		}
		[Serializable, StructLayout(LayoutKind.Sequential)]
		internal struct AdsValuePointer
		{
			public IntPtr Value;
		}

		/// <summary>
		/// Type and padding fill the first 8 bytes, and the three views overlap at offset 8, so
		/// only the view matching Type holds meaningful data.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		private struct ADSVALUE
		{
			[FieldOffset(0)]
			public ADSTYPEENUM Type;
			[FieldOffset(4)]
			internal int Pad;
			[FieldOffset(8)]
			public AdsValueGeneric Generic;
			[FieldOffset(8)]
			public AdsValueOctetString OctetString;
			[FieldOffset(8)]
			public AdsValuePointer Pointer;
		}

		/// <summary>
		/// Pad1 and Pad2 keep the offsets that UpdateSearchPreferencesStatus and the array stride
		/// depend on.
		/// </summary>
		private struct ADS_SEARCHPREF_INFO
		{
			public ADM_SEARCHPREF_ENUM SearchPref;
			internal int Pad1;
			public ADSVALUE Value;
			public ADS_STATUSENUM Status;
			internal int Pad2;
		}

		/// <summary>
		/// Reserved is never set by this code, so written columns carry a zero there.
		/// </summary>
		private struct ADS_SEARCH_COLUMN
		{
			public IntPtr AttributeName;
			public ADSTYPEENUM AdsType;
			public IntPtr Values;
			public int NumValues;
			public IntPtr Reserved;
		}

		/// <summary>
		/// The LPWStr attributes make StructureToPtr allocate native strings and DestroyStructure
		/// free them.
		/// </summary>
		private struct ADS_SORT_KEY
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string AttributeType;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Reserved;
			public byte ReverseOrder;
		}

		/// <summary>
		/// Target and ContextID are plain pointers, so the marshalers allocate and free them
		/// directly instead of relying on DestroyStructure.
		/// </summary>
		private struct ADS_VLV
		{
			public int BeforeCount;
			public int AfterCount;
			public int Offset;
			public int ContentCount;
			public IntPtr Target;
			public int ContextIDLength;
			public IntPtr ContextID;
		}
	}
}

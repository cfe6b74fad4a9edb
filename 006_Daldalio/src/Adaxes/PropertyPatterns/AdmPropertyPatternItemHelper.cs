/*
 * Maps each property pattern item setting onto directory attributes through IADs; both the plain
 * and the pipelined item classes use it. The default value is kept as two attributes: an ADS type
 * code and that type's string serialization. Empty inputs clear both attributes, and unspecified
 * DateTime kinds are relabelled as UTC on both read and write. Constraints are stored as
 * serialized XML and fall back to an empty set when absent or unreadable. Hint and help text
 * default to an empty string and treat empty input as clearing.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.PropertyPatterns
{
	static class AdmPropertyPatternItemHelper
	{
		#region Public Members

		public static string GetPropertyName(IAdmObject item)
		{
			return (string)((object[])((IADs)item).GetEx("adm-AttributeName"))[0];
		}
		public static void SetPropertyName(IAdmObject item, string propertyName)
		{
			((IADs)item).Put("adm-AttributeName", propertyName);
		}

		public static object GetDefaultValue(IAdmObject item)
		{
			// The type code is read first because it selects the AdsType whose Deserialize parses
			// the stored string.
			object[] values = (object[])((IADs)item).GetEx("adm-PropertyDefaultValueType");
			object[] values1 = (object[])((IADs)item).GetEx("adm-PropertyDefaultValue");

			var adsType = AdsType.GetAdsType((ADSTYPEENUM)values[0]);
			object value = adsType.Deserialize((string)values1[0]);
			// For this one attribute the octet string is treated as a SID and returned as a
			// distinguished name, so callers see a DN where the stored form is binary.
			if (adsType.Type == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
			{
				string attrName = AdsiHelper.GetAttributeValue<string>(item, "adm-AttributeName", null, false);
				if (StringComparer.OrdinalIgnoreCase.Equals(attrName, "adm-UserOrGroupThatCanJoinComputerToDomain"))
					value = AdsiHelper.ConvertSidToDN((byte[])value);
			}

			//- AD-34194:
			//  Convert local datetime (which may have Kind=Unspecified) to UTC:
			if (value is DateTime)
			{
				DateTime localTime = (DateTime)value;
				// SpecifyKind only relabels: a stored 10:00 Unspecified comes back as 10:00 UTC,
				// with no clock shift.
				if (localTime.Kind == DateTimeKind.Unspecified)
					value = DateTime.SpecifyKind(localTime, DateTimeKind.Utc);
			}

			return value;
		}
		public static void SetDefaultValue(IAdmObject item, object defaultValue)
		{
			//- AD-14344:
			//  Setting empty byte[] as the value of an octet attribute
			//  will result in ADS_INVALID_PARAMETER : COM error 0x80070087 (2147942743)'
			//  Changing empty byte[] to null:

			byte[] defaultValueAsByteArray = defaultValue as byte[];
			if (defaultValueAsByteArray != null && defaultValueAsByteArray.Length == 0)
				defaultValue = null;

			// Empty strings get the same treatment as empty byte arrays: both become null and
			// clear the value.
			string defaultValueAsString = defaultValue as string;
			if (defaultValueAsString != null && defaultValueAsString.Length == 0)
				defaultValue = null;

			// Both attributes are cleared together, which keeps the value and its type code in
			// step.
			if (defaultValue == null)
			{
				((IADs)item).Put("adm-PropertyDefaultValue", null);
				((IADs)item).Put("adm-PropertyDefaultValueType", null);
				return;
			}

			// The ADS type is chosen from the runtime type of the value; a type with no mapping
			// raises a COM exception before anything is written.
			AdsType adsType = AdsType.GetAdsType(defaultValue);
			if (adsType.Type == ADSTYPEENUM.ADSTYPE_UNKNOWN)
				throw new ComExceptionBuilder(-2147463160, null).CreateException();

			//- AD-34194:
			//  Convert local datetime (which may have Kind=Unspecified) to UTC:
			if (defaultValue is DateTime)
			{
				// Relabelling happens after the type lookup and before serializing, so an
				// Unspecified 10:00 is stored as 10:00 UTC.
				DateTime localTime = (DateTime)defaultValue;
				if (localTime.Kind == DateTimeKind.Unspecified)
					defaultValue = DateTime.SpecifyKind(localTime, DateTimeKind.Utc);
			}

			((IADs)item).Put("adm-PropertyDefaultValueType", (int)adsType.Type);
			((IADs)item).Put("adm-PropertyDefaultValue", adsType.Serialize(defaultValue));
		}

		public static bool GetGenerateDefaultValueDuringEditing(IAdmObject item)
		{
			return (bool)((object[])((IADs)item).GetEx("adm-GenerateDefaultValueDuringEditing"))[0];
		}
		public static void SetGenerateDefaultValueDuringEditing(IAdmObject item, bool value)
		{
			((IADs)item).Put("adm-GenerateDefaultValueDuringEditing", value);
		}

		public static bool GetGenerateDefaultValueDuringCreating(IAdmObject item)
		{
			try
			{
				return (bool)((object[])((IADs)item).GetEx("adm-GenerateDefaultValueDuringCreating"))[0];
			}
			catch (COMException ex)
			{
				// attribute not exist = default value is **true** 
				if (ex.ErrorCode == -2147463155)
					return true;
				// Any other COM error is not treated as a missing attribute and propagates.
				throw;
			}
		}
		public static void SetGenerateDefaultValueDuringCreating(IAdmObject item, bool value)
		{
			((IADs)item).Put("adm-GenerateDefaultValueDuringCreating", value);
		}

		public static bool GetIsPropertyRequired(IAdmObject item)
		{
			return (bool)((object[])((IADs)item).GetEx("adm-IsPropertyRequired"))[0];
		}
		public static void SetIsPropertyRequired(IAdmObject item, bool value)
		{
			((IADs)item).Put("adm-IsPropertyRequired", value);
		}

		public static IAdmPropertyPatternConstraints GetConstraints(IAdmObject item)
		{
			IConstraintCollection constraints;
			try
			{
				// The attribute holds XML bytes that deserialize to an IConstraintCollection.
				byte[] bytes = (byte[])((object[])((IADs)item).GetEx("adm-PropertyConstraints"))[0];
				constraints = (IConstraintCollection)XmlSerializationHelper.DeserializeObject(bytes);
			}
			catch (COMException ex)
			{
				// Only the error code used elsewhere for an unset attribute falls back to an empty
				// set; other COM errors propagate.
				if (ex.ErrorCode != -2147463155)
					throw;
				constraints = new PropertyPatternConstraints();
			}
			catch (XmlException ex)
			{
				// Malformed XML is logged with the item's path and the parser message, then
				// replaced by an empty set, so bad stored XML does not stop the read.
				Logger.Log(LogMessagesService.ErrorDeserializeConstraints, new object[] { ((IADs)item).ADsPath, ex.Message },
					new LogMessageOptions { Exception = ex }, sender: null);
				constraints = new PropertyPatternConstraints();
			}

			// Every non-throwing path, including both fallbacks, ends here, so the returned set is
			// always tied to its item; the cast holds for both item classes, which implement
			// IAdmPropertyPatternItem.
			constraints.Init((IAdmPropertyPatternItem) item);
			return constraints;
		}
		public static void SetConstraints(IAdmObject item, IAdmPropertyPatternConstraints constraints)
		{
			// A null set clears the attribute instead of serializing anything.
			if (constraints == null)
			{
				((IADs) item).Put("adm-PropertyConstraints", (object) null);
				return;
			}

			var serializable = constraints as IDirectorySerializable;
			// Only sets that can serialize themselves are accepted, because the set writes itself
			// onto the item; any other implementation throws.
			if (!(constraints is IDirectorySerializable))
				throw new DirectoryComException(Strings.ErrorSourceServiceDoesntSupportOperation, ComHresult.FromWin32(8245));
			serializable.Serialize((IAdmTop)item);
		}

		/// <summary>
		/// Return value of the adm-HintText attribute, if set.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public static string GetHint(IAdmObject item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// An unset hint reads as an empty string, which matches SetHint clearing the attribute
			// for null or empty input.
			return item.GetAttributeValue<string>("adm-HintText", string.Empty, false);
		}

		/// <summary>
		/// Sets adm-HintText attribute value.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="hintText"></param>
		public static void SetHint(IAdmObject item, string hintText)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (string.IsNullOrEmpty(hintText))
				((IADs) item).Put("adm-HintText", null);
			else
				((IADs) item).Put("adm-HintText", hintText);
		}

		/// <summary>
		/// Return value of the adm-PropertyInfoMode attribute, if is set.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public static ADM_PROPERTYPATTERNINFOMODE_ENUM GetPropertyInfoMode(IAdmObject item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// A missing attribute reads as 0; any stored number outside the enum's defined values
			// throws instead of being cast.
			int mode = item.GetAttributeValue<int>("adm-PropertyInfoMode", 0, false);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_PROPERTYPATTERNINFOMODE_ENUM), mode);
			return (ADM_PROPERTYPATTERNINFOMODE_ENUM)mode;
		}

		/// <summary>
		/// Sets adm-PropertyInfoMode attribute value.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="mode"></param>
		public static void SetPropertyInfoMode(IAdmObject item, ADM_PROPERTYPATTERNINFOMODE_ENUM mode)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			((IADs) item).Put("adm-PropertyInfoMode", (int) mode);
		}

		public static string GetCustomHelpText(IAdmObject item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			return item.GetAttributeValue<string>("adm-HelpText", string.Empty, false);
		}
		public static void SetCustomHelpText(IAdmObject item, string helpText)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (string.IsNullOrEmpty(helpText))
				((IADs) item).Put("adm-HelpText", null);
			else
				((IADs) item).Put("adm-HelpText", helpText);
		}

		#endregion
	}
}

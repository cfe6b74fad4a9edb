/*
 * Models a property pattern item that decides how a mailbox database is chosen. It keeps a
 * selection type and a list of allowed databases in two directory attributes; the list is stored
 * as GUID byte arrays and exposed as braced GUID strings. A static helper performs every read and
 * write of those attributes, so the item and its COM-visible pipelined wrapper convert values the
 * same way. Picking the next database and reporting one as used both read the two settings, map a
 * missing attribute to NONE or null, and pass them to ExchangeQueries. Creating or modifying the
 * item first rejects writes to six attributes that it treats as read-only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.PropertyPatterns
{
	[DirectoryObjectType("adm-MailboxStoragePropertyPatterntItem")]
	public class AdmMailboxStoragePropertyPatternItem : AdmPropertyPatternItem, IAdmMailboxStoragePropertyPatternItem
	{
		#region Constructors

		public AdmMailboxStoragePropertyPatternItem()
		{
		}

		public AdmMailboxStoragePropertyPatternItem(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#endregion Constructors

		#region Properties

		public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType
		{
			get => AdmMailboxStoragePropertyPatternItemHelper.GetMailboxStorageSelectionType(this);
			set => AdmMailboxStoragePropertyPatternItemHelper.SetMailboxStorageSelectionType(this, value);
		}

		public object AllowedMailboxStorageDatabases
		{
			get => AdmMailboxStoragePropertyPatternItemHelper.GetAllowedMailboxStorageDatabases(this);
			set => AdmMailboxStoragePropertyPatternItemHelper.SetAllowedMailboxStorageDatabases(this, value);
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Reads both settings through the Safe getters. An item without these attributes therefore
		/// still reaches ExchangeQueries with NONE and null instead of throwing.
		/// </summary>
		public IAdmExchangeStorageDatabase GetNextMailboxStorageDatabase(IAdmTop targetObjArg)
		{
			if (targetObjArg == null)
				throw new ArgumentNullException("targetObjArg");

			ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType = GetMailboxStorageSelectionTypeSafe();
			object allowedMailboxStorageDatabases = GetAllowedMailboxStorageDatabasesSafe();

			return ExchangeQueries.GetNextMailboxStorageDatabase(mailboxStorageSelectionType, allowedMailboxStorageDatabases, targetObjArg);
		}

		/// <summary>
		/// Passes the same two settings as GetNextMailboxStorageDatabase, so selection and usage
		/// notification work from one configuration.
		/// </summary>
		public void NotifyMailBoxStorageDataBaseIsUsed(IAdmTop targetObjArg, IAdmExchangeStorageDatabase storageDatabaseArg)
		{
			if (targetObjArg == null)
				throw new ArgumentNullException("targetObjArg");
			if (storageDatabaseArg == null)
				throw new ArgumentNullException("storageDatabaseArg");

			ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM mailboxStorageSelectionType = GetMailboxStorageSelectionTypeSafe();
			object allowedMailboxStorageDatabases = GetAllowedMailboxStorageDatabasesSafe();

			ExchangeQueries.NotifyMailBoxStorageDataBaseIsUsed(mailboxStorageSelectionType, allowedMailboxStorageDatabases, targetObjArg, storageDatabaseArg);
		}

		/// <summary>
		/// Maps only the property-not-found COM error to NONE. Any other COM error is rethrown by
		/// the bare throw with its stack trace intact.
		/// </summary>
		private ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM GetMailboxStorageSelectionTypeSafe()
		{
			try
			{
				return MailboxStorageSelectionType;
			}
			catch (COMException exception)
			{
				if (exception.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
					return ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_NONE;

				throw;
			}
		}

		/// <summary>
		/// Follows the same pattern as the selection type getter, but returns null when the
		/// allowed-list attribute is absent.
		/// </summary>
		private object GetAllowedMailboxStorageDatabasesSafe()
		{
			try
			{
				return AllowedMailboxStorageDatabases;
			}
			catch (COMException exception)
			{
				if (exception.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Checks six attribute names in a fixed order and throws for the first one found among the
		/// properties to write. A write that names several of them reports only the first.
		/// </summary>
		private static void EnsureReadonlyAttributesAreNotModified(WritePropertiesContext writePropertiesContext)
		{
			const string adm_GenerateDefaultValueDuringCreating = "adm-GenerateDefaultValueDuringCreating";
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(adm_GenerateDefaultValueDuringCreating))
				throw new ReadOnlyPropertyExceptionBuilder(adm_GenerateDefaultValueDuringCreating).CreateException();

			const string adm_GenerateDefaultValueDuringEditing = "adm-GenerateDefaultValueDuringEditing";
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(adm_GenerateDefaultValueDuringEditing))
				throw new ReadOnlyPropertyExceptionBuilder(adm_GenerateDefaultValueDuringEditing).CreateException();

			const string adm_IsPropertyRequired = "adm-IsPropertyRequired";
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(adm_IsPropertyRequired))
				throw new ReadOnlyPropertyExceptionBuilder(adm_IsPropertyRequired).CreateException();

			const string adm_PropertyConstraints = "adm-PropertyConstraints";
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(adm_PropertyConstraints))
				throw new ReadOnlyPropertyExceptionBuilder(adm_PropertyConstraints).CreateException();

			const string adm_PropertyDefaultValue = "adm-PropertyDefaultValue";
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(adm_PropertyDefaultValue))
				throw new ReadOnlyPropertyExceptionBuilder(adm_PropertyDefaultValue).CreateException();

			const string adm_PropertyDefaultValueType = "adm-PropertyDefaultValueType";
			if (writePropertiesContext.PropertiesToWrite.ContainsKey(adm_PropertyDefaultValueType))
				throw new ReadOnlyPropertyExceptionBuilder(adm_PropertyDefaultValueType).CreateException();
		}

		#endregion Methods

		#region AdmObject Members

		public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmMailboxStoragePropertyPatternItemPipelined(this);
		}

		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
				throw new ArgumentNullException("writePropertiesContext");

			// The check runs before base.CreateObject, so a rejected write never reaches the base
			// creation logic.
			EnsureReadonlyAttributesAreNotModified(writePropertiesContext);

			base.CreateObject(writePropertiesContext);
		}

		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
				throw new ArgumentNullException("writePropertiesContext");

			// Applies the same guard as CreateObject before the base modification runs.
			EnsureReadonlyAttributesAreNotModified(writePropertiesContext);

			base.ModifyObject(writePropertiesContext);
		}

		#endregion AdmObject Members

		/// <summary>
		/// The literal exceeds int.MaxValue, so the unchecked cast reinterprets its bits as a
		/// negative int, matching how COMException.ErrorCode reports HRESULTs.
		/// </summary>
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

		/// <summary>
		/// One static instance, shared by all items, pairs the pipelined wrapper type with the COM
		/// interface; ObjectTypeInfo returns it.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmMailboxStoragePropertyPatternItemPipelined),
			typeof(IAdmMailboxStoragePropertyPatternItem));
	}


	/// <summary>
	/// Holds the attribute conversion for both classes. It takes IAdmTop so the item and its
	/// pipelined wrapper run the same code.
	/// </summary>
	static class AdmMailboxStoragePropertyPatternItemHelper
	{
		public static ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM GetMailboxStorageSelectionType(IAdmTop item)
		{
			// GetEx returns the values as an object array. Only the first element is used: it is
			// unboxed to int and cast to the enum, and an empty array throws.
			return (ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)(int)((object[])item.GetEx("adm-MailboxStorageSelectionType")!)[0];
		}

		public static void SetMailboxStorageSelectionType(IAdmTop item, ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM value)
		{
			item.Put("adm-MailboxStorageSelectionType", (int)value);
		}

		public static object GetAllowedMailboxStorageDatabases(IAdmTop item)
		{
			// Each stored value is cast to a byte array. new Guid(byte[]) throws ArgumentException
			// unless the array has exactly 16 bytes, and such entries are dropped. Format "B"
			// writes the hyphenated hex digits inside braces.
			object[] dbGuids = (object[])item.GetEx("adm-AllowedMailboxStorageDatabasesGuid")!;
			var res = new List<string>(dbGuids.Length);

			foreach (byte[] dbGuid in dbGuids)
			{
				try
				{
					Guid guidVal = new Guid(dbGuid);
					res.Add(guidVal.ToString("B", System.Globalization.CultureInfo.InvariantCulture));
				}
				catch (ArgumentException)
				{ //if db guid can not be binded to Guid then skip it
				}
			}

			return res.ToArray();
		}

		/// <summary>
		/// Null clears the attribute. Otherwise each string is parsed by new Guid(string), which
		/// throws FormatException on bad text. Unlike the getter, one malformed entry therefore
		/// aborts the whole write.
		/// </summary>
		public static void SetAllowedMailboxStorageDatabases(IAdmTop item, object value)
		{
			if (value == null)
			{
				item.Put("adm-AllowedMailboxStorageDatabasesGuid", null);
				return;
			}

			string[] dbGuids = AdsiConvert.ToArray<string>(value);
			var res = new List<object>(dbGuids.Length);

			foreach (string dbGuid in dbGuids)
			{
				var guidVal = new Guid(dbGuid);
				res.Add(guidVal.ToByteArray());
			}

			// An empty input array also clears the attribute instead of writing an empty list of
			// values.
			if (res.Count == 0)
			{
				item.Put("adm-AllowedMailboxStorageDatabasesGuid", null);
				return;
			}

			item.Put("adm-AllowedMailboxStorageDatabasesGuid", res.ToArray());
		}
	}

	/// <summary>
	/// COM-visible wrapper. Its properties read and write its own attributes through the helper,
	/// while its methods forward to the wrapped item, so the null checks and Safe getters run
	/// there.
	/// </summary>
	[ComVisible(true)]
	public class AdmMailboxStoragePropertyPatternItemPipelined : AdmPropertyPatternItemPipelined, IAdmMailboxStoragePropertyPatternItem
	{
		#region Constructors

		public AdmMailboxStoragePropertyPatternItemPipelined(AdmMailboxStoragePropertyPatternItem nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#endregion Constructors

		#region Properties

		public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType
		{
			get => AdmMailboxStoragePropertyPatternItemHelper.GetMailboxStorageSelectionType(this);
			set => AdmMailboxStoragePropertyPatternItemHelper.SetMailboxStorageSelectionType(this, value);
		}

		public object AllowedMailboxStorageDatabases
		{
			get => AdmMailboxStoragePropertyPatternItemHelper.GetAllowedMailboxStorageDatabases(this);
			set => AdmMailboxStoragePropertyPatternItemHelper.SetAllowedMailboxStorageDatabases(this, value);
		}

		#endregion Properties

		#region Methods

		public IAdmExchangeStorageDatabase GetNextMailboxStorageDatabase(IAdmTop targetObjArg)
		{
			// The database returned by the wrapped item is converted by AdsiHelper.GetPipelined
			// before it is handed back to the caller.
			return AdsiHelper.GetPipelined<IAdmExchangeStorageDatabase>(((IAdmMailboxStoragePropertyPatternItem)NonPipelinedObject).GetNextMailboxStorageDatabase(targetObjArg), true);
		}

		public void NotifyMailBoxStorageDataBaseIsUsed(IAdmTop targetObjArg, IAdmExchangeStorageDatabase storageDatabaseArg)
		{
			((IAdmMailboxStoragePropertyPatternItem)NonPipelinedObject).NotifyMailBoxStorageDataBaseIsUsed(targetObjArg, storageDatabaseArg);
		}

		#endregion Methods
	}
}

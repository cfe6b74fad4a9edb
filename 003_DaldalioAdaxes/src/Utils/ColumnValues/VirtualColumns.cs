/*
 * Defines computed report columns that turn directory search results into display values. Each
 * column first names the attributes it needs through GetPropertiesToLoad; those attributes must be
 * in the IAdmSearchResult that GetRawValue later reads. GetRawValue produces a boolean, string or
 * int, or null when the column does not apply to the object or the data is missing or of an
 * unexpected type. GetGroupForValue, and FormatValue where overridden, turn that value into a
 * localized label and a sort order. All titles and labels are resolved through
 * LocalizationContext.Current when they are requested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using SoftRes = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	/// <summary>
	/// Serves many boolean account columns with one class: the column name passed in picks one bit
	/// of an account control integer, the attribute that holds it, and the object types it applies
	/// to. By default a column applies to users only.
	/// </summary>
	internal class VirtualColumnAccountOptions : VirtualColumn
	{
		/// <summary>
		/// The AES column's bit; ColumnTitle and GetGroupForValue(bool) repeat this value as a
		/// literal in their switches.
		/// </summary>
		private const int useAesKeysFlag = 134217728;

		/// <summary>
		/// When true, AccountOptionsPropertyName reads msDS-User-Account-Control-Computed instead
		/// of userAccountControl. Only the locked-out, password-expired and AES columns set it.
		/// </summary>
		private readonly bool computed;

		/// <summary>
		/// The single bit GetRawValue tests. It is also the key both switches use to pick title and
		/// group labels, so a new column must be added to the constructor and to both switches.
		/// </summary>
		private readonly int flag;

		private readonly string columnName;

		private readonly bool validForUsers;

		/// <summary>
		/// Only the disabled, trusted-for-delegation and DES columns set this. GetRawValue returns
		/// null for computers when it is false.
		/// </summary>
		private readonly bool validForComputers;

		public VirtualColumnAccountOptions(string columnName)
		{
			// Names are compared ordinal and case-insensitive, and the first match returns. A name
			// matching none leaves flag at 0, so ColumnTitle falls back to the raw name and
			// GetGroupForValue(bool) returns null.
			this.columnName = columnName;
			computed = false;
			validForUsers = true;
			validForComputers = false;
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnAccountLockedOut", this.columnName))
			{
				computed = true;
				flag = 16;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnPasswordExpired", this.columnName))
			{
				computed = true;
				flag = 8388608;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnUseAes", this.columnName))
			{
				computed = true;
				flag = useAesKeysFlag;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnCannotBeDelegated", this.columnName))
			{
				flag = 1048576;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnDisabled", this.columnName))
			{
				flag = 2;
				validForComputers = true;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnKerberosPreAuthNotRequired", this.columnName))
			{
				flag = 4194304;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnMustChangePassword", this.columnName))
			{
				// This is the int with only the top bit set. GetRawValue never tests it as a bit:
				// it sends this column to MustChangePasswordAtLogon instead.
				flag = -2147483648;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnPasswordNeverExpires", this.columnName))
			{
				flag = 65536;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnPasswordNotRequired", this.columnName))
			{
				flag = 32;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnReversiblePassword", this.columnName))
			{
				flag = 128;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnSmartcardRequired", this.columnName))
			{
				flag = 262144;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnTrustedForDelegation", this.columnName))
			{
				flag = 524288;
				validForComputers = true;
				return;
			}
			if (StringComparer.OrdinalIgnoreCase.Equals("adm-VirtualColumnUseDesEncryptionTypes", this.columnName))
			{
				flag = 2097152;
				validForComputers = true;
			}
		}

		public override string ColumnTitle
		{
			get
			{
				InjectableResourceId injectableResourceId;
				// Maps the bit back to a localized title. The default branch returns the column
				// name as given, which covers an unmatched name whose flag is 0.
				switch (flag)
				{
				case 2:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnDisabled;
					break;
				case 16:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnAccountLockedOut;
					break;
				case 32:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnPasswordNotRequired;
					break;
				case 128:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnReversiblePassword;
					break;
				case 65536:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnPasswordNeverExpires;
					break;
				case -2147483648:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnMustChangePassword;
					break;
				case 134217728:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnUseAes;
					break;
				case 262144:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnSmartcardRequired;
					break;
				case 524288:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnTrustedForDelegation;
					break;
				case 1048576:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnCannotBeDelegated;
					break;
				case 2097152:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnUseDesEncryptionTypes;
					break;
				case 4194304:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnKerberosPreAuthNotRequired;
					break;
				case 8388608:
					injectableResourceId = InjectableResourceId.AdaxesVirtualColumnPasswordExpired;
					break;
				default:
					return columnName;
				}
				return LocalizationContext.Current.GetString(injectableResourceId);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.Boolean;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			// The must-change-password column reads pwdLastSet plus userAccountControl, whatever
			// the computed setting. Every other column reads the single attribute chosen by
			// AccountOptionsPropertyName.
			if (flag == -2147483648)
			{
				return new string[]
				{
					"objectClass",
					"pwdLastSet",
					"userAccountControl"
				};
			}
			return new string[]
			{
				"objectClass",
				AccountOptionsPropertyName
			};
		}

		/// <summary>
		/// Returns null for a null result, for objects that are neither users nor computers, for an
		/// object type the column does not cover, and for a missing, empty or non-int attribute
		/// value. Otherwise it returns true when the column's bit is set.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (searchResult == null)
			{
				return null;
			}
			string objectType = searchResult.ObjectType;
			// Both user and inetOrgPerson count as users. Computer is only tested when the object
			// is not a user.
			bool isUser = StringComparer.OrdinalIgnoreCase.Equals(objectType, "user") || StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson");
			bool isComputer = !isUser && StringComparer.OrdinalIgnoreCase.Equals(objectType, "computer");
			if (!isUser && !isComputer)
			{
				return null;
			}
			if (!validForUsers && isUser)
			{
				return null;
			}
			if (!validForComputers && isComputer)
			{
				return null;
			}
			// Must come before the attribute lookup, because this column's value is derived from
			// pwdLastSet rather than from a bit.
			if (this.flag == -2147483648)
			{
				return VirtualColumnAccountOptions.MustChangePasswordAtLogon(searchResult);
			}
			string accountOptionsPropertyName = AccountOptionsPropertyName;
			if (!searchResult.ContainsProperty(accountOptionsPropertyName))
			{
				return null;
			}
			object[] values = (object[])searchResult.GetPropertyByName(accountOptionsPropertyName).Values;
			if (values == null || values.Length == 0)
			{
				return null;
			}
			object value = values[0];
			if (!(value is int))
			{
				return null;
			}
			int accountControl = (int)value;
			// For example, 514 with the disabled bit 2 gives 514 & 2 = 2, so true. 66048 with the
			// password-never-expires bit 65536 gives 65536, so true. 512 with either bit gives 0,
			// so false.
			return (accountControl & this.flag) != 0;
		}

		/// <summary>
		/// Booleans get per-column labels. Anything else, null included, goes to an Other group
		/// with order 1000, which sorts after the true (0) and false (1) groups.
		/// </summary>
		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			if (value is bool)
			{
				return GetGroupForValue((bool)value);
			}
			return new ColumnValueGroup?(new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000));
		}

		private string AccountOptionsPropertyName
		{
			get
			{
				if (!computed)
				{
					return "userAccountControl";
				}
				return "msDS-User-Account-Control-Computed";
			}
		}

		/// <summary>
		/// Returns true only when pwdLastSet is exactly 0 and bit 65536 of userAccountControl is
		/// clear. A missing or non-long pwdLastSet gives null, and any other value gives false. If
		/// userAccountControl is missing, empty or not an int, the result is still true. Example:
		/// pwdLastSet 0 with 66048 gives 66048 &amp; 65536 ≠ 0, so false; pwdLastSet 0 with 512
		/// gives true.
		/// </summary>
		private static object MustChangePasswordAtLogon(IAdmSearchResult searchResult)
		{
			if (!searchResult.ContainsProperty("pwdLastSet"))
			{
				return null;
			}
			object[] pwdLastSetValues = (object[])searchResult.GetPropertyByName("pwdLastSet").Values;
			if (pwdLastSetValues == null || pwdLastSetValues.Length == 0)
			{
				return null;
			}
			object value = pwdLastSetValues[0];
			if (!(value is long))
			{
				return null;
			}
			long pwdLastSet = (long)value;
			if (pwdLastSet != 0L)
			{
				return false;
			}
			if (searchResult.ContainsProperty("userAccountControl"))
			{
				object[] accountControlValues = (object[])searchResult.GetPropertyByName("userAccountControl").Values;
				if (accountControlValues != null && accountControlValues.Length > 0)
				{
					value = accountControlValues[0];
					if (value is int && ((int)value & 65536) != 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Picks the true or false label for the column's bit. True groups get order 0 and sort
		/// before false groups, which get 1. An unmatched flag returns null, so the value is not
		/// grouped.
		/// </summary>
		private ColumnValueGroup? GetGroupForValue(bool v)
		{
			InjectableResourceId injectableResourceId;
			switch (flag)
			{
			case 2:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionDisabled : InjectableResourceId.AccoutOptionEnabled);
				break;
			case 16:
				injectableResourceId = (v ? InjectableResourceId.AccountIsLockedOut : InjectableResourceId.AccountIsNotLocked);
				break;
			case 32:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionPasswordIsNotRequired : InjectableResourceId.AccoutOptionPasswordIsRequired);
				break;
			case 128:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionReversiblePasswordEncryption : InjectableResourceId.AccoutOptionNoReversiblePasswordEncryption);
				break;
			case 65536:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionPasswordNeverExpires : InjectableResourceId.AccoutOptionPasswordExpires);
				break;
			case -2147483648:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionMustChangePasswordAtNextLogon : InjectableResourceId.AdaxesViolationsMustChangePassword);
				break;
			case 134217728:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionUseAesKeys : InjectableResourceId.AccoutOptionNotUseAesKeys);
				break;
			case 262144:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionSmartcardIsRequired : InjectableResourceId.AccoutOptionSmartcardIsNotRequired);
				break;
			case 524288:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionTrustedForDelegation : InjectableResourceId.AccoutOptionNotTrustedForDelegation);
				break;
			case 1048576:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionCannotBeDelegated : InjectableResourceId.AccoutOptionCanBeDeleted);
				break;
			case 2097152:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionUseDesEncryptionTypes : InjectableResourceId.AccoutOptionNoUseDesEncryptionTypes);
				break;
			case 4194304:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionKerberosPreAuthNotRequired : InjectableResourceId.AccoutOptionKerberosPreAuthIsRequired);
				break;
			case 8388608:
				injectableResourceId = (v ? InjectableResourceId.AccoutOptionPasswordExpired : InjectableResourceId.AccoutOptionPasswordNotExpired);
				break;
			default:
				return null;
			}
			return new ColumnValueGroup?(new ColumnValueGroup(LocalizationContext.Current.GetString(injectableResourceId), v ? 0 : 1));
		}
	}
	/// <summary>
	/// Shows the description of the operation an approval request is waiting on.
	/// </summary>
	internal class VirtualColumnApprovalOperation : VirtualColumn
	{
		private static readonly string[] propertiesToLoad = new string[]
		{
			"adm-DescriptionOfOperationToApproveXml2",
			"adm-DescriptionOfOperationToApprove"
		};

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnApprovalOperation);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return VirtualColumnApprovalOperation.propertiesToLoad;
		}

		/// <summary>
		/// Prefers the XML description, with the XML markup stripped. Falls back to the plain
		/// description, then to the not-available text when neither attribute has a value. A null
		/// searchResult or context throws rather than returning null.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			ExceptionHelper.ThrowIfNull<IAdmSearchResult>(searchResult, "searchResult");
			ExceptionHelper.ThrowIfNull<IGetColumnRawValueContext>(context, "context");
			string propertyValue = searchResult.GetPropertyValue<string>("adm-DescriptionOfOperationToApproveXml2", null);
			if (propertyValue != null)
			{
				return FormattedMessageXml.StripXmlText(propertyValue);
			}
			return searchResult.GetPropertyValue<string>("adm-DescriptionOfOperationToApprove", null) ?? LocalizationContext.Current.GetString(InjectableResourceId.NotAvailable);
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			// Returning null leaves this column's values ungrouped.
			return null;
		}
	}
	/// <summary>
	/// Shows an approval request's state as localized text.
	/// </summary>
	internal class VirtualColumnApprovalStatus : VirtualColumn
	{
		private static readonly string[] propertiesToLoad = new string[]
		{
			"adm-ApprovalState"
		};

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnStatus);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return VirtualColumnApprovalStatus.propertiesToLoad;
		}

		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			ExceptionHelper.ThrowIfNull<IAdmSearchResult>(searchResult, "searchResult");
			// A missing adm-ApprovalState is read as 0. Any value outside the four cases below
			// yields the Unknown text.
			ADM_APPROVALSTATE_ENUM propertyValue = (ADM_APPROVALSTATE_ENUM)searchResult.GetPropertyValue<int>("adm-ApprovalState", 0);
			switch (propertyValue)
			{
			case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING:
				return LocalizationContext.Current.GetString(InjectableResourceId.StatePending);
			case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
				return LocalizationContext.Current.GetString(InjectableResourceId.StateApproved);
			case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
				return LocalizationContext.Current.GetString(InjectableResourceId.StateDenied);
			case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
				return LocalizationContext.Current.GetString(InjectableResourceId.StateCancelled);
			default:
				return LocalizationContext.Current.GetString(InjectableResourceId.Unknown);
			}
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	/// <summary>
	/// Lists a user's authenticator apps as one readable string.
	/// </summary>
	internal class VirtualColumnAuthenticatorApps : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnAuthenticatorApps);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new string[]
			{
				"adm-AuthenticatorApp",
				"objectClass"
			};
		}

		/// <summary>
		/// Returns null for a null result or a missing or empty attribute. Otherwise it joins the
		/// values, putting the AndTemplate connector before the last value and commas before the
		/// others. Example: A, B, C becomes "A, B" + connector + "C"; A, B becomes "A" + connector
		/// + "B"; a single A stays "A".
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (searchResult == null)
			{
				return null;
			}
			if (!searchResult.ContainsProperty("adm-AuthenticatorApp"))
			{
				return null;
			}
			object values = searchResult.GetPropertyByName("adm-AuthenticatorApp").Values;
			if (values == null)
			{
				return null;
			}
			object[] array = (object[])values;
			if (array.Length == 0)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				if (i > 0)
				{
					if (i != array.Length - 1)
					{
						stringBuilder.Append(", ");
					}
					else
					{
						// Both template arguments are empty, so only the connector text between
						// them is appended, and the value follows on the next step.
						stringBuilder.Append(string.Format(CultureInfo.CurrentCulture, SoftRes.AndTemplate, string.Empty, string.Empty));
					}
				}
				object value = array[i];
				stringBuilder.Append(value);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Non-users go to an Unspecified group with order 1000. Users with no value go to a
		/// no-apps group with order 999, just before it. Users with apps get null, so they are not
		/// grouped.
		/// </summary>
		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			if (!VirtualColumnAuthenticatorApps.IsUser(objectType))
			{
				return new ColumnValueGroup?(new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000));
			}
			if (value == null)
			{
				return new ColumnValueGroup?(new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupAuthenticatorAppsNoApps), 999));
			}
			return null;
		}

		private static bool IsUser(string objectType)
		{
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "user") || StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson");
		}
	}
	internal class VirtualColumnComputerType : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnComputerType);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new string[]
			{
				"objectClass",
				"userAccountControl",
				"msDS-isRODC"
			};
		}

		/// <summary>
		/// Applies only to computers. A true first msDS-isRODC value takes precedence and gives the
		/// read-only domain controller text. Otherwise bit 8192 of userAccountControl chooses
		/// between two labels. A missing, empty or non-int account control value gives null.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			int accountControl;
			if (searchResult == null)
			{
				return null;
			}
			if (!StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "computer"))
			{
				return null;
			}
			if (searchResult.ContainsProperty("msDS-isRODC"))
			{
				object[] isRodcValues = (object[])searchResult.GetPropertyByName("msDS-isRODC").Values;
				if (isRodcValues != null && isRodcValues.Length > 0)
				{
					object isRodc = isRodcValues[0];
					if (isRodc is bool && (bool)isRodc)
					{
						return LocalizationContext.Current.GetString(InjectableResourceId.ReadOnlyDomainController);
					}
				}
			}
			if (!searchResult.ContainsProperty("userAccountControl"))
			{
				return null;
			}
			object[] accountControlValues = (object[])searchResult.GetPropertyByName("userAccountControl").Values;
			if (accountControlValues == null || accountControlValues.Length == 0)
			{
				return null;
			}
			object accountControlValue = accountControlValues[0];
			if (!(accountControlValue is int))
			{
				return null;
			}
			accountControl = (int)accountControlValue;
			// For example, 532480 (524288 + 8192) has bit 8192 set and gets the first label; 4096
			// does not and gets the workstation-or-server label.
			return LocalizationContext.Current.GetString((((accountControl & 8192) != 0) ? InjectableResourceId.AccoutOptionTrustedToAuthenticateHost : InjectableResourceId.AccoutOptionIsWorkstationOrServer));
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	internal class VirtualColumnDirectoryType : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnDirectoryType);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new string[]
			{
				"adm-DirectoryType"
			};
		}

		/// <summary>
		/// Reads adm-DirectoryType and returns null when it is absent or not an int.
		/// DirectoryType.None also gives null. Values with no case here give the Unknown text.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (searchResult == null)
			{
				return null;
			}
			object value = AdmSearchResult.ExtractValue(searchResult, "adm-DirectoryType");
			if (value == null)
			{
				return null;
			}
			if (!(value is int))
			{
				return null;
			}
			int directoryType = (int)value;
			switch ((DirectoryType)directoryType)
			{
			case Directory.DirectoryType.None:
				return null;
			case Directory.DirectoryType.OnPremise:
				return LocalizationContext.Current.GetString(InjectableResourceId.OnPremisesAD);
			case Directory.DirectoryType.AzureAD:
				return LocalizationContext.Current.GetString(InjectableResourceId.AzureAD);
			default:
				return LocalizationContext.Current.GetString(InjectableResourceId.Unknown);
			}
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	internal class VirtualColumnDomain : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnDomain);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new string[]
			{
				"adspath"
			};
		}

		/// <summary>
		/// Resolves the domain name from the object's DN. A null or empty DN, or one that fails to
		/// parse with InvalidDNException, gives null.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			string dnFromSearchResult = VirtualColumn.GetDnFromSearchResult(searchResult);
			if (string.IsNullOrEmpty(dnFromSearchResult))
			{
				return null;
			}
			try
			{
				return DisplayNameBuilder.GetDomainName(new Daldalio.Adaxes.Ldap.DN(dnFromSearchResult), context.ServiceContext);
			}
			catch (InvalidDNException)
			{
				return null;
			}
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	internal class VirtualColumnForest : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnForest);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			return new string[]
			{
				"adspath"
			};
		}

		/// <summary>
		/// Returns null when no managed domain info is found. Azure AD domains show a localized
		/// Azure AD label instead of a forest name.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			IAdmManagedDomainInfo domainInfoFromSearchResult = VirtualColumn.GetDomainInfoFromSearchResult(searchResult, context.ServiceContext);
			if (domainInfoFromSearchResult == null)
			{
				return null;
			}
			if (domainInfoFromSearchResult.DomainType == Daldalio.Adaxes.Directory.DirectoryType.AzureAD)
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AzureAD);
			}
			return domainInfoFromSearchResult.Forest;
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	/// <summary>
	/// A pass-through column: the title resource, syntax and single source attribute are all
	/// supplied by the caller. With a null propertyName it loads nothing and always returns null.
	/// </summary>
	public class VirtualColumnGeneric : VirtualColumn
	{
		private readonly InjectableResourceId titleResourceId;

		private readonly SyntaxType syntaxType;

		private readonly string propertyName;

		public VirtualColumnGeneric(InjectableResourceId titleResourceId, SyntaxType syntaxType, string propertyName)
		{
			this.titleResourceId = titleResourceId;
			this.propertyName = propertyName;
			this.syntaxType = syntaxType;
		}

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(titleResourceId);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return syntaxType;
			}
		}

		public override string[] GetPropertiesToLoad()
		{
			if (propertyName == null)
			{
				return Array.Empty<string>();
			}
			return new string[]
			{
				propertyName
			};
		}

		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (propertyName == null)
			{
				return null;
			}
			return searchResult.GetPropertyValue<object>(propertyName, null);
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			return null;
		}
	}
	/// <summary>
	/// Base for columns about group membership. The sealed GetPropertiesToLoad always requests
	/// adm-GroupMembershipType and objectClass, which IsRuleBasedGroup and the object-type check
	/// rely on; subclasses only add their own attributes through GetPropertiesToLoadInner.
	/// </summary>
	internal abstract class VirtualColumnGroupMembership : VirtualColumn
	{
		protected abstract string[] GetPropertiesToLoadInner();

		public sealed override string[] GetPropertiesToLoad()
		{
			List<string> list = new List<string>
			{
				"adm-GroupMembershipType",
				"objectClass"
			};
			list.AddRange(GetPropertiesToLoadInner());
			return list.ToArray();
		}

		/// <summary>
		/// True only when the first adm-GroupMembershipType value is 1. A missing, null or empty
		/// attribute counts as not rule-based.
		/// </summary>
		protected static bool IsRuleBasedGroup(IAdmSearchResult searchResult)
		{
			ExceptionHelper.ThrowIfNull<IAdmSearchResult>(searchResult, "searchResult");
			if (!searchResult.ContainsProperty("adm-GroupMembershipType"))
			{
				return false;
			}
			object values = searchResult.GetPropertyByName("adm-GroupMembershipType").Values;
			if (values == null)
			{
				return false;
			}
			object[] array = (object[])values;
			if (array.Length == 0)
			{
				return false;
			}
			return (int)array[0] == 1;
		}

		protected static bool IsGroup(string objectType)
		{
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "group");
		}
	}
	internal class VirtualColumnGroupMembershipType : VirtualColumnGroupMembership
	{
		protected override string[] GetPropertiesToLoadInner()
		{
			return Array.Empty<string>();
		}

		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupMembershipType);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.Int32;
			}
		}

		/// <summary>
		/// Applies only to groups. Returns a boxed 0 or 1 so that ConvertToMembershipType can unbox
		/// it as an int.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (searchResult == null)
			{
				return null;
			}
			if (!VirtualColumnGroupMembership.IsGroup(searchResult.ObjectType))
			{
				return null;
			}
			object obj;
			if (!VirtualColumnGroupMembership.IsRuleBasedGroup(searchResult))
			{
				obj = 0;
			}
			else
			{
				obj = 1;
			}
			return obj;
		}

		/// <summary>
		/// Values that are null or not a boxed int give null. Any other value maps to the
		/// rule-based or assigned label.
		/// </summary>
		public override string FormatValue(object value)
		{
			ADM_GROUPMEMBERSHIPTYPE_ENUM? membershipType = VirtualColumnGroupMembershipType.ConvertToMembershipType(value);
			if (membershipType == null)
			{
				return null;
			}
			InjectableResourceId injectableResourceId = VirtualColumnGroupMembershipType.GetInjectableResourceId(membershipType.Value);
			return LocalizationContext.Current.GetString(injectableResourceId);
		}

		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			ADM_GROUPMEMBERSHIPTYPE_ENUM? membershipType = VirtualColumnGroupMembershipType.ConvertToMembershipType(value);
			if (membershipType == null)
			{
				return new ColumnValueGroup?(new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000));
			}
			InjectableResourceId injectableResourceId = VirtualColumnGroupMembershipType.GetInjectableResourceId(membershipType.Value);
			// Rule-based groups get order 1 and sort after assigned groups at 0; unconvertible
			// values go to Unspecified with order 1000.
			int order = (membershipType.Value == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED) ? 1 : 0;
			return new ColumnValueGroup?(new ColumnValueGroup(LocalizationContext.Current.GetString(injectableResourceId), order));
		}

		/// <summary>
		/// Unboxing to int requires a boxed int exactly, so a boxed long, for example, throws
		/// InvalidCastException. That exception is caught here and turned into null.
		/// </summary>
		private static ADM_GROUPMEMBERSHIPTYPE_ENUM? ConvertToMembershipType(object value)
		{
			if (value == null)
			{
				return null;
			}
			ADM_GROUPMEMBERSHIPTYPE_ENUM? result;
			try
			{
				result = new ADM_GROUPMEMBERSHIPTYPE_ENUM?((ADM_GROUPMEMBERSHIPTYPE_ENUM)((int)value));
			}
			catch (InvalidCastException)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Every value other than rule-based, including numbers outside the enum, is labelled
		/// Assigned.
		/// </summary>
		private static InjectableResourceId GetInjectableResourceId(ADM_GROUPMEMBERSHIPTYPE_ENUM membershipType)
		{
			if (membershipType != ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED)
			{
				return InjectableResourceId.Assigned;
			}
			return InjectableResourceId.RuleBased;
		}
	}
}

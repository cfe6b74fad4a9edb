using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
	public static class OperationNames
	{
		public const char CustomCommandSeparator = ':';

		// The strings below have to be (and are) synchronized with the entries in the operations.xml resource file.
		public const string EditUserAdvancedParameters = "editUserAdvancedParameters";
		public const string Delete = "delete";
		public const string Edit = "edit";
		public const string ExchangeTasks = "exchangeTasks";
		public const string ViewOrganizationUnitInfo = "viewOrganizationUnitInfo";
		public const string ViewDomainInfo = "viewDomainInfo";
		public const string Move = "move";
		public const string Copy = "copy";
		public const string UnlockAccount = "unlockAccount";
		public const string Rename = "rename";
		public const string ResetAccount = "resetAccount";
		public const string ResetPassword = "resetPassword";
		public const string ChangePassword = "changePassword";
		public const string EnableAccount = "enableAccount";
		public const string DisableAccount = "disableAccount";
		public const string Print = "print";
		public const string SendMail = "sendMail";
		public const string Export = "export";
		public const string CustomCommand = "custom";
		public const string SendSms = "sendSms";
		public const string AddToGroup = "addToGroup";
		public const string AddMembers = "addMembers";

		/// <summary>
		/// Membership is case-sensitive. The custom prefix is in no set, because custom commands
		/// are recognised by their name's form instead.
		/// </summary>
		private static HashSet<string> standardOperations = new HashSet<string>(new[] { Edit, Rename, Move, Delete, Export, SendMail, Print, Copy }, StringComparer.Ordinal);
		private static HashSet<string> gridViewOperations = new HashSet<string>(new[] { AddToGroup, AddMembers }, StringComparer.Ordinal);

		// Order is important here and must be the same as in the operations.xml resource file.
		// This is due to the fact that Operations Name string values are translated to a correct localized numeric value in the DatabaseForm model.
		private static HashSet<string> allOperations = new HashSet<string>(new[] { Edit, Rename, Move, Delete, Export, SendMail, Print,
			UnlockAccount, ResetPassword, ChangePassword, EnableAccount, DisableAccount,
			ExchangeTasks, SendSms, EditUserAdvancedParameters, ResetAccount, ViewOrganizationUnitInfo,
			ViewDomainInfo, Copy, AddToGroup, AddMembers }, StringComparer.Ordinal);

		public static HashSet<string> StandardOperations
		{
			get { return standardOperations; }
		}

		public static HashSet<string> GridViewOperations
		{
			get { return gridViewOperations; }
		}

		public static HashSet<string> AllOperations
		{
			get { return allOperations; }
		}

		public static bool IsCustomCommandName(string operationName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(operationName, "operationName");

			// Only exactly one separator qualifies, so "custom" alone or "custom:a:b" is not a
			// custom command name.
			string[] parts = operationName.Split(CustomCommandSeparator);
			return parts.Length == 2 && StringComparer.Ordinal.Equals(OperationNames.CustomCommand, parts[0]);
		}

		public static bool IsCustomCommandName(string operationName, out Guid customCommandGuid)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(operationName, "operationName");

			string[] parts = operationName.Split(CustomCommandSeparator);

			if (parts.Length == 2 && StringComparer.Ordinal.Equals(OperationNames.CustomCommand, parts[0]))
			{
				// A text after the separator that is not a GUID makes the constructor throw
				// FormatException, so "custom:abc" throws rather than returning false.
				customCommandGuid = new Guid(parts[1]);
				return true;
			}
			else
			{
				customCommandGuid = Guid.Empty;
				return false;
			}
		}

		/// <summary>
		/// name1 must not be null or empty, but name2 may be. Custom command names match regardless
		/// of case, while other names match only exactly.
		/// </summary>
		public static bool IsNamesEqual(string name1, string name2)
		{
			// It is not custom command name and not equals as strings
			if ( !IsCustomCommandName(name1) )
			{
				return String.Equals(name1, name2);
			}

			// One (only fisrt!) of names is custom command
			if ( String.IsNullOrEmpty(name2) || !IsCustomCommandName(name2) )
			{
				return false;
			}

			// Both names are custom commands
			return StringComparer.OrdinalIgnoreCase.Equals(name1, name2);
		}

		public static string BuildCustomCommandName(Guid customCommandId)
		{
			// The empty format gives the hyphenated form in lowercase, e.g. "custom:" followed by
			// 8-4-4-4-12 hex digits.
			return OperationNames.CustomCommand + OperationNames.CustomCommandSeparator + customCommandId.ToString(String.Empty, CultureInfo.InvariantCulture);
		}

		public static string GetNormalizedOperationName(string name)
		{
			// A null or empty name is returned as is, since IsCustomCommandName would throw on it.
			if ( String.IsNullOrEmpty(name) )
			{
				return name;
			}

			Guid customCommandId;
			// Other accepted GUID spellings, such as uppercase digits, are rebuilt into the single
			// form BuildCustomCommandName produces; names that are not custom commands come back
			// unchanged.
			if ( OperationNames.IsCustomCommandName(name, out customCommandId) )
			{
				string normalizedName = BuildCustomCommandName(customCommandId);

				return normalizedName;
			}
			else
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the display name of a standard operation from the operation names resource; null when
		/// the resource names none.
		/// </summary>
		public static string GetOperationDisplayName(string operationName)
		{
			if (String.IsNullOrEmpty(operationName))
			{
				return null;
			}

			return Daldalio.Adaxes.Web.Resources.OperationNames.ResourceManager.GetString(operationName, CultureInfo.CurrentUICulture);
		}
	}
}

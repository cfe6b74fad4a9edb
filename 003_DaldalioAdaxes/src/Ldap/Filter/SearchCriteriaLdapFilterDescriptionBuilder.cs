/*
 * Turns a parsed LDAP search-criteria structure into short, localized, human-readable
 * descriptions: a list of object-type names and one sentence per property criterion.
 * BuildObjectTypesDescription uses the static Strings resources. BuildFilterDescription creates a
 * single OperationNameFormatter and passes it, with the IFilterDescriptionContext, down to a
 * per-criterion dispatcher. The dispatcher picks a builder by the runtime type of each criterion.
 * Each builder gets its wording from the context's LocalizationContext and wraps property names,
 * relations and values through the shared formatter. The formatter is disposed once every
 * criterion has been described.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap.Filter.PropertyCriteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Resources;


namespace Daldalio.Adaxes.Ldap.Filter
{
	/// <summary>
	/// Stateless helper with no fields. Every piece of state (structure, context, formatter)
	/// travels through method parameters, so the methods can be called concurrently as long as the
	/// arguments they receive allow it.
	/// </summary>
	public static class SearchCriteriaLdapFilterDescriptionBuilder
	{
		/// <summary>
		/// Uses well-known names for some object types instead of object names from the schema.
		/// </summary>
		public static string[] BuildObjectTypesDescription(SearchCriteriaLdapFilterStructure structure, bool startWithCapitalized)
		{
			// A null structure or an absent or empty ObjectTypes array yields null rather than an
			// empty array, so callers must check for null.
			if (structure == null || structure.ObjectTypes.IsNullOrEmpty())
			{
				return null;
			}
			StringComparer ordinalIgnoreCaseComparer = StringComparer.OrdinalIgnoreCase;
			// The result has one slot per object type, in the same order. A type that matches none
			// of the branches below leaves its slot null, so the array can hold null entries.
			string[] descriptions = new string[structure.ObjectTypes.Length];
			for (int i = 0; i < structure.ObjectTypes.Length; i++)
			{
				string objectType = structure.ObjectTypes[i];
				// Matching is ordinal and ignores case, so "User" and "USER" both hit this branch.
				// The capitalized form is used only for the first element when
				// startWithCapitalized is true. For example, ["user", "group"] with true gives
				// [UsersCapital, Groups].
				if (ordinalIgnoreCaseComparer.Equals(objectType, "user"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.UsersCapital : Strings.Users;
				}
				else if (ordinalIgnoreCaseComparer.Equals(objectType, "contact"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.ContactsCapital : Strings.Contacts;
				}
				else if (ordinalIgnoreCaseComparer.Equals(objectType, "group"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.GroupsCapital : Strings.Groups;
				}
				else if (ordinalIgnoreCaseComparer.Equals(objectType, "computer"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.ComputersCapital : Strings.Computers;
				}
				else if (ordinalIgnoreCaseComparer.Equals(objectType, "adm-LinkedMailbox"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.LinkedMailboxesCapital : Strings.LinkedMailboxes;
				}
				else if (ordinalIgnoreCaseComparer.Equals(objectType, "adm-RoomMailbox"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.RoomMailboxesCapital : Strings.RoomMailboxes;
				}
				else if (ordinalIgnoreCaseComparer.Equals(objectType, "adm-EquipmentMailbox"))
				{
					descriptions[i] = startWithCapitalized && i == 0 ? Strings.EquipmentMailboxesCapital : Strings.EquipmentMailboxes;
				}
			}
			return descriptions;
		}

		/// <summary>
		/// Returns one localized description per criterion, in the same order as
		/// structure.CriterionItems. formatForXml selects how OperationNameFormatter wraps names,
		/// relations and values. Returns null when there are no criteria.
		/// </summary>
		public static string[] BuildFilterDescription(SearchCriteriaLdapFilterStructure structure, IFilterDescriptionContext context, bool formatForXml)
		{
			if (structure == null || structure.CriterionItems.IsNullOrEmpty())
			{
				return null;
			}

			// A single formatter instance is shared by every builder call for this structure.
			OperationNameFormatter formatter = OperationNameFormatter.Create(formatForXml);
			PropertySearchCriterion[] criterionItems = structure.CriterionItems;
			string[] descriptions = new string[criterionItems.Length];
			for (int i = 0; i < criterionItems.Length; i++)
			{
				PropertySearchCriterion criterion = criterionItems[i];
				// The description is stored at the criterion's own index, so descriptions[i]
				// always describes CriterionItems[i]. It is null when the criterion type is not
				// recognized.
				string description = BuildCriteriaDescription(structure, criterion, context, formatter);
				descriptions[i] = description;
			}
			// Disposal happens only after the loop, because every builder writes through this
			// formatter. If a builder throws, this line is not reached.
			formatter.Dispose();
			return descriptions;
		}

		/// <summary>
		/// Dispatches on the runtime type of the criterion. The checks run in this order and the
		/// first successful cast wins, so inserting a new criterion type requires picking its place
		/// in the sequence.
		/// </summary>
		private static string BuildCriteriaDescription(SearchCriteriaLdapFilterStructure structure, PropertySearchCriterion criterion,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			AccountExpirationCriterion accountExpirationCriterion = criterion as AccountExpirationCriterion;
			if (accountExpirationCriterion != null)
			{
				return BuildAccountExpirationCriterionDescription(structure, accountExpirationCriterion, context, formatter);
			}

			DateTimePropertyCriterion timePropertyCriterion = criterion as DateTimePropertyCriterion;
			if (timePropertyCriterion != null)
			{
				return BuildDateTimePropertyCriterionDescription(structure, timePropertyCriterion, context, formatter);
			}

			FlagsPropertyCriterion flagsPropertyCriterion = criterion as FlagsPropertyCriterion;
			if (flagsPropertyCriterion != null)
			{
				return BuildFlagsPropertyCriterionDescription(structure, flagsPropertyCriterion, context, formatter);
			}

			GroupTypeCriterion groupTypeCriterion = criterion as GroupTypeCriterion;
			if (groupTypeCriterion != null)
			{
				return BuildGroupTypeCriterionDescription(structure, groupTypeCriterion, context, formatter);
			}

			PropertyOperatorValueCriterion propertyCriterion = criterion as PropertyOperatorValueCriterion;
			if (propertyCriterion != null)
			{
				return BuildPropertyOperatorValueCriterionDescription(structure, propertyCriterion, context, formatter);
			}

			// An unrecognized criterion type produces a null description rather than an exception.
			return null;
		}

		/// <summary>
		/// Joins the descriptions of all expiration values into one sentence. Each value is already
		/// a full "Account ..." clause, so no property name is prefixed here.
		/// </summary>
		private static string BuildAccountExpirationCriterionDescription(SearchCriteriaLdapFilterStructure structure, AccountExpirationCriterion criterion,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			IList<AccountExpirationCriterionValue> criterionValues = criterion.Values;
			StringBuilder builder = new StringBuilder();
			LocalizationContext localizationContext = context.GetLocalizationContext();
			for (int i = 0; i < criterionValues.Count; i++)
			{
				string criterionValueDescription = BuildAccountExpirationCriterionValueDescription(structure, criterionValues[i], context, formatter);
				// The logical word goes between values, never before the first one. For example,
				// three values with OR give "A or B or C". The word itself is not passed through
				// the formatter.
				if (i != 0)
				{
					string logicalOperatorDescription = criterion.LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
						? localizationContext.GetString(InjectableResourceId.And)
						: localizationContext.GetString(InjectableResourceId.Or);
					builder.Append(" ");
					builder.Append(logicalOperatorDescription);
					builder.Append(" ");
				}
				builder.Append(criterionValueDescription);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Builds one clause for one expiration value from its ExpirationOperator. PeriodOperator
		/// and PeriodDays matter only for the WILLEXPIRE and EXPIRED operators.
		/// </summary>
		private static string BuildAccountExpirationCriterionValueDescription(SearchCriteriaLdapFilterStructure structure, AccountExpirationCriterionValue criterionValue,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			LocalizationContext localizationContext = context.GetLocalizationContext();
			switch (criterionValue.ExpirationOperator)
			{
				// Produces two parts, name and value, with no relation word, unlike the other
				// cases.
				case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES:
					return String.Format(localizationContext.CultureInfo, "{0} {1}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
						formatter.EnclosePropertyValue(localizationContext.GetString(InjectableResourceId.NeverExpires)));
				case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES:
					{
						// Only this case asks the context for the schema display name of
						// accountExpires, so the wording can differ per object type. It reads as
						// "<display name> is not never".
						string displayName = context.GetPropertyDisplayName("accountExpires", structure.ObjectTypes);
						return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(displayName),
							formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.IsNot)),
							formatter.EnclosePropertyValue(localizationContext.GetString(InjectableResourceId.Never)));
					}
				case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED:
					return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
						formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
						formatter.EnclosePropertyValue(localizationContext.GetString(InjectableResourceId.AlreadyExpired)));
				case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED:
					return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
						formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
						formatter.EnclosePropertyValue(localizationContext.GetString(InjectableResourceId.NotExpired)));
				case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE:
					{
						// Only the less-than comparison is checked here. Any other PeriodOperator
						// is described as "will expire in more than".
						if (criterionValue.PeriodOperator == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN)
						{
							// A period of exactly 1 uses the singular OneDay text. For example,
							// PeriodDays 30 formats DaysTemplate with 30 instead.
							string periodDescription = criterionValue.PeriodDays == 1
								? localizationContext.GetString(InjectableResourceId.OneDay)
								: String.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.DaysTemplate), criterionValue.PeriodDays);
							return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
								formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.WillExpireWithin)),
								formatter.EnclosePropertyValue(periodDescription));
						}
						// The more-than branch has no singular special case, so PeriodDays 1 is
						// still formatted through DaysTemplate.
						string periodDescription2 = String.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.DaysTemplate), criterionValue.PeriodDays);
						return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
							formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.WillExpireInMoreThan)),
							formatter.EnclosePropertyValue(periodDescription2));
					}
				case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED:
					{
						// Mirrors the WILLEXPIRE layout, but the less-than wording reads as
						// "expired during the" followed by the period.
						if (criterionValue.PeriodOperator == ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN)
						{
							string periodDescription;
							if (criterionValue.PeriodDays == 1)
							{
								periodDescription = localizationContext.GetString(InjectableResourceId.OneDay);
							}
							else
							{
								// A period of 7 is described as LastWeek, and only within this
								// EXPIRED less-than path. For example, 1 gives OneDay, 7 gives
								// LastWeek, and 10 gives DaysTemplate formatted with 10.
								if (criterionValue.PeriodDays == 7)
								{
									periodDescription = localizationContext.GetString(InjectableResourceId.LastWeek);
								}
								else
								{
									periodDescription = String.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.DaysTemplate), criterionValue.PeriodDays);
								}
							}
							return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
								formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.ExpiredDuringThe)),
								formatter.EnclosePropertyValue(periodDescription));
						}
						// The more-than wording comes from two resources. The first is used as the
						// relation, and the second is a template that takes the day count as the
						// value.
						string exriredMoreThanDaysAgo1 = localizationContext.GetString(InjectableResourceId.ExpiredMoreThanDaysAgo1);
						string periodDescription2 = String.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.ExpiredMoreThanDaysAgo2), criterionValue.PeriodDays);
						return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
							formatter.EncloseRelation(exriredMoreThanDaysAgo1),
							formatter.EnclosePropertyValue(periodDescription2));
					}
				// Any other operator throws NotSupportedException. Nothing here catches it, so it
				// reaches the caller of BuildFilterDescription.
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Produces "&lt;property&gt; is &lt;value&gt; and/or &lt;value&gt;". The property name and
		/// the "is" relation are written once, before all the values.
		/// </summary>
		private static string BuildDateTimePropertyCriterionDescription(SearchCriteriaLdapFilterStructure structure, DateTimePropertyCriterion criterion,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			IList<DateTimePropertyCriterionValue> criterionValues = criterion.Values;
			StringBuilder builder = new StringBuilder();
			// The display name is resolved against the structure's object types, so the same
			// attribute may be named differently for different type sets.
			string displayName = context.GetPropertyDisplayName(criterion.PropertyName, structure.ObjectTypes);
			builder.Append(formatter.EnclosePropertyName(displayName));
			LocalizationContext localizationContext = context.GetLocalizationContext();
			builder.Append(" ");
			builder.Append(formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)));
			builder.Append(" ");
			for (int i = 0; i < criterionValues.Count; i++)
			{
				// Here the value helper returns plain text and the enclosing happens in this loop.
				// The account-expiration and group builders enclose inside their helpers instead.
				string criterionValueDescription = formatter.EnclosePropertyValue(BuildDateTimePropertyCriterionValueDescription(
					criterionValues[i], context));
				if (i != 0)
				{
					string logicalOperatorDescription = criterion.LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
						? localizationContext.GetString(InjectableResourceId.And)
						: localizationContext.GetString(InjectableResourceId.Or);
					builder.Append(" ");
					builder.Append(logicalOperatorDescription);
					builder.Append(" ");
				}
				builder.Append(criterionValueDescription);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Maps one date/time value to text. LaterInPast and EarlierInPast both format their
		/// template with PeriodDays. For example, 14 gives "during the last 14 days" style text.
		/// </summary>
		private static string BuildDateTimePropertyCriterionValueDescription(DateTimePropertyCriterionValue criterionValue, IFilterDescriptionContext context)
		{
			LocalizationContext localizationContext = context.GetLocalizationContext();
			switch (criterionValue.Operator)
			{
				case DateTimePropertyCriterionOperator.Never:
					// Never ignores PeriodDays.
					return localizationContext.GetString(InjectableResourceId.Never);
				case DateTimePropertyCriterionOperator.LaterInPast:
					return String.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.DuringTheLastDays), criterionValue.PeriodDays);
				case DateTimePropertyCriterionOperator.EarlierInPast:
					return String.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.MoreThanDaysAgo), criterionValue.PeriodDays);
				// Operators other than these three throw NotSupportedException.
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Produces "&lt;property&gt; contain X, not contain Y", repeated per value and joined with
		/// and/or.
		/// </summary>
		private static string BuildFlagsPropertyCriterionDescription(SearchCriteriaLdapFilterStructure structure, FlagsPropertyCriterion criterion,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			IList<FlagsPropertyCriterionValue> criterionValues = criterion.Values;
			StringBuilder builder = new StringBuilder();
			string displayName = context.GetPropertyDisplayName(criterion.PropertyName, structure.ObjectTypes);
			builder.Append(formatter.EnclosePropertyName(displayName));
			LocalizationContext localizationContext = context.GetLocalizationContext();
			for (int i = 0; i < criterionValues.Count; i++)
			{
				string criterionValueDescription = BuildFlagsPropertyCriterionValueDescription(criterionValues[i], context, formatter);
				if (i != 0)
				{
					string logicalOperatorDescription = criterion.LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
						? localizationContext.GetString(InjectableResourceId.And)
						: localizationContext.GetString(InjectableResourceId.Or);
					// Only a leading space is added before the logical word. Each value
					// description already begins with a space, so the words stay separated.
					builder.Append(" ");
					builder.Append(logicalOperatorDescription);
				}
				builder.Append(criterionValueDescription);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Describes one mask/value pair by grouping the checked flags into those required to be
		/// set and those required to be cleared. The result starts with a space and may be empty
		/// when no recognized flag is in the mask.
		/// </summary>
		private static string BuildFlagsPropertyCriterionValueDescription(FlagsPropertyCriterionValue criterionValue, IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			StringBuilder builder = new StringBuilder();
			LocalizationContext localizationContext = context.GetLocalizationContext();
			// The collected options keep the fixed order of CollectAccountOptions. Item2 true
			// means the flag must be set, and false means it must be cleared.
			List<Tuple<ADS_USER_FLAG_ENUM, bool>> accountOptions = CollectAccountOptions(criterionValue);
			List<Tuple<ADS_USER_FLAG_ENUM, bool>> accountOptions1 = new List<Tuple<ADS_USER_FLAG_ENUM, bool>>();
			List<Tuple<ADS_USER_FLAG_ENUM, bool>> accountOptions2 = new List<Tuple<ADS_USER_FLAG_ENUM, bool>>();
			for (int i = 0; i < accountOptions.Count; i++)
			{
				Tuple<ADS_USER_FLAG_ENUM, bool> accountOption = accountOptions[i];
				if (accountOption.Item2)
				{
					accountOptions1.Add(accountOption);
				}
				else
				{
					accountOptions2.Add(accountOption);
				}
			}

			// The set group is written first. hasValues decides whether the cleared group is
			// joined with a comma or starts its own clause.
			bool hasValues = !accountOptions1.IsNullOrEmpty();
			if (hasValues)
			{
				builder.Append(" ");
				builder.Append(formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Contain)));
				builder.Append(" ");
				builder.Append(BuildAccountOptionsDescription(accountOptions1, context, formatter));
			}
			if (!accountOptions2.IsNullOrEmpty())
			{
				// After a set group the text reads ", not contain ..."; with no set group it reads
				// " not contain ...". For example, disable set and password-never-expires cleared
				// give " contain [Account disabled], not contain [Password never expires]".
				if (hasValues)
				{
					builder.Append(", ");
					builder.Append(formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.NotContain)));
					builder.Append(" ");
				}
				else
				{
					builder.Append(" ");
					builder.Append(formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.NotContain)));
					builder.Append(" ");
				}
				builder.Append(BuildAccountOptionsDescription(accountOptions2, context, formatter));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Turns a list of flags into comma-separated, enclosed, localized names. The true/false
		/// state in Item2 is ignored here because the caller has already grouped the flags by it.
		/// </summary>
		private static string BuildAccountOptionsDescription(List<Tuple<ADS_USER_FLAG_ENUM, bool>> accountOptions,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			StringBuilder builder = new StringBuilder();
			LocalizationContext localizationContext = context.GetLocalizationContext();
			for (int i = 0; i < accountOptions.Count; i++)
			{
				Tuple<ADS_USER_FLAG_ENUM, bool> accountOption = accountOptions[i];
				// The separator depends on text already written rather than on the index i. A flag
				// skipped by the default case therefore leaves no stray comma.
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}
				InjectableResourceId resourceId;
				switch (accountOption.Item1)
				{
					case ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE:
						resourceId = InjectableResourceId.AccountDisabled;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD:
						resourceId = InjectableResourceId.NoPasswordRequired;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED:
						resourceId = InjectableResourceId.StorePasswordReversible;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT:
						resourceId = InjectableResourceId.NormalAccount;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD:
						resourceId = InjectableResourceId.PasswordNeverExpired;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT:
						resourceId = InjectableResourceId.MnsLogonAccount;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED:
						resourceId = InjectableResourceId.SmartCardRequiredForLogon;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION:
						resourceId = InjectableResourceId.AccountTrustedForDelegation;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED:
						resourceId = InjectableResourceId.AccountSensitive;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY:
						resourceId = InjectableResourceId.UseDESForAccount;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH:
						resourceId = InjectableResourceId.NotRequireKerboresPreauth;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION:
						resourceId = InjectableResourceId.AccountTrustedAuthDelegation;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT:
						resourceId = InjectableResourceId.WorkstationTrustAccount;
						break;
					case ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT:
						resourceId = InjectableResourceId.ServerTrustAccount;
						break;
					// Any flag without a mapped resource is skipped. The same flags that
					// CollectAccountOptions emits are all mapped above.
					default:
						continue;
				}
				builder.Append(formatter.EnclosePropertyValue(localizationContext.GetString(resourceId)));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Checks a fixed set of fourteen userAccountControl flags. For each flag whose bit is
		/// present in Mask, it records whether that bit is also present in Value. Bits in Mask
		/// outside this set are ignored.
		/// </summary>
		private static List<Tuple<ADS_USER_FLAG_ENUM, bool>> CollectAccountOptions(FlagsPropertyCriterionValue criterionValue)
		{
			List<Tuple<ADS_USER_FLAG_ENUM, bool>> accountOptions = new List<Tuple<ADS_USER_FLAG_ENUM, bool>>();
			const ADS_USER_FLAG_ENUM accountDisable = ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
			// Mask decides whether the flag takes part at all, and Value decides its required
			// state. For example, a Mask with ACCOUNTDISABLE and a Value without it yields
			// (ACCOUNTDISABLE, false), meaning "not contain".
			if ((criterionValue.Mask & (int)accountDisable) != 0)
			{
				bool value = (criterionValue.Value & (int)accountDisable) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(accountDisable, value));
			}
			const ADS_USER_FLAG_ENUM passwordNotRequired = ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
			if ((criterionValue.Mask & (int)passwordNotRequired) != 0)
			{
				bool value = (criterionValue.Value & (int)passwordNotRequired) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(passwordNotRequired, value));
			}
			const ADS_USER_FLAG_ENUM encryptedTextPasswordAllowed = ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED;
			if ((criterionValue.Mask & (int)encryptedTextPasswordAllowed) != 0)
			{
				bool value = (criterionValue.Value & (int)encryptedTextPasswordAllowed) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(encryptedTextPasswordAllowed, value));
			}
			const ADS_USER_FLAG_ENUM normalAccount = ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT;
			if ((criterionValue.Mask & (int)normalAccount) != 0)
			{
				bool value = (criterionValue.Value & (int)normalAccount) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(normalAccount, value));
			}
			// The list order follows these checks, not the enum values. This order is the order in
			// which flags appear in the description.
			const ADS_USER_FLAG_ENUM workstationTrustAccount = ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
			if ((criterionValue.Mask & (int)workstationTrustAccount) != 0)
			{
				bool value = (criterionValue.Value & (int)workstationTrustAccount) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(workstationTrustAccount, value));
			}
			const ADS_USER_FLAG_ENUM serverTrustAccount = ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
			if ((criterionValue.Mask & (int)serverTrustAccount) != 0)
			{
				bool value = (criterionValue.Value & (int)serverTrustAccount) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(serverTrustAccount, value));
			}
			const ADS_USER_FLAG_ENUM dontExpirePassword = ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
			if ((criterionValue.Mask & (int)dontExpirePassword) != 0)
			{
				bool value = (criterionValue.Value & (int)dontExpirePassword) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(dontExpirePassword, value));
			}
			const ADS_USER_FLAG_ENUM mnsLogonAccount = ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT;
			if ((criterionValue.Mask & (int)mnsLogonAccount) != 0)
			{
				bool value = (criterionValue.Value & (int)mnsLogonAccount) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(mnsLogonAccount, value));
			}
			const ADS_USER_FLAG_ENUM smartcardRequired = ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED;
			if ((criterionValue.Mask & (int)smartcardRequired) != 0)
			{
				bool value = (criterionValue.Value & (int)smartcardRequired) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(smartcardRequired, value));
			}
			const ADS_USER_FLAG_ENUM trustedForDelegation = ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION;
			if ((criterionValue.Mask & (int)trustedForDelegation) != 0)
			{
				bool value = (criterionValue.Value & (int)trustedForDelegation) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(trustedForDelegation, value));
			}
			const ADS_USER_FLAG_ENUM notDelegated = ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED;
			if ((criterionValue.Mask & (int)notDelegated) != 0)
			{
				bool value = (criterionValue.Value & (int)notDelegated) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(notDelegated, value));
			}
			const ADS_USER_FLAG_ENUM useDesKeyOnly = ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY;
			if ((criterionValue.Mask & (int)useDesKeyOnly) != 0)
			{
				bool value = (criterionValue.Value & (int)useDesKeyOnly) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(useDesKeyOnly, value));
			}
			const ADS_USER_FLAG_ENUM dontRequirePreauth = ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH;
			if ((criterionValue.Mask & (int)dontRequirePreauth) != 0)
			{
				bool value = (criterionValue.Value & (int)dontRequirePreauth) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(dontRequirePreauth, value));
			}
			const ADS_USER_FLAG_ENUM trustedToAuthenticateForDelegation = ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION;
			if ((criterionValue.Mask & (int)trustedToAuthenticateForDelegation) != 0)
			{
				bool value = (criterionValue.Value & (int)trustedToAuthenticateForDelegation) != 0;
				accountOptions.Add(new Tuple<ADS_USER_FLAG_ENUM, bool>(trustedToAuthenticateForDelegation, value));
			}
			return accountOptions;
		}

		/// <summary>
		/// Produces "&lt;property&gt; is &lt;value&gt; and/or &lt;value&gt;", where each value is a
		/// scope/type phrase that is already enclosed.
		/// </summary>
		private static string BuildGroupTypeCriterionDescription(SearchCriteriaLdapFilterStructure structure, GroupTypeCriterion criterion,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			IList<GroupTypeCriterionValue> criterionValues = criterion.Values;
			StringBuilder builder = new StringBuilder();
			string displayName = context.GetPropertyDisplayName(criterion.PropertyName, structure.ObjectTypes);
			builder.Append(formatter.EnclosePropertyName(displayName));
			LocalizationContext localizationContext = context.GetLocalizationContext();
			builder.Append(" ");
			builder.Append(formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)));
			builder.Append(" ");
			for (int i = 0; i < criterionValues.Count; i++)
			{
				string criterionValueDescription = BuildGroupTypeCriterionValueDescription(criterionValues[i], context, formatter);
				if (i != 0)
				{
					string logicalOperatorDescription = criterion.LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
						? localizationContext.GetString(InjectableResourceId.And)
						: localizationContext.GetString(InjectableResourceId.Or);
					builder.Append(" ");
					builder.Append(logicalOperatorDescription);
					builder.Append(" ");
				}
				builder.Append(criterionValueDescription);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Three shapes come out. A type with no scope gives one enclosed type word. Scopes with no
		/// type give each scope enclosed alone. Scopes with a type give each scope paired with the
		/// type.
		/// </summary>
		private static string BuildGroupTypeCriterionValueDescription(GroupTypeCriterionValue criterionValue, IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			LocalizationContext localizationContext = context.GetLocalizationContext();
			// Only the type-without-scope case is handled here. Every other combination takes the
			// scope path, which reads GroupScope.Value.
			if (criterionValue.GroupType != null && criterionValue.GroupScope == null)
			{
				string typeDescription = criterionValue.GroupType == PropertyCriteria.GroupType.Security
					? localizationContext.GetString(InjectableResourceId.Security)
					: localizationContext.GetString(InjectableResourceId.Distribution);
				return formatter.EnclosePropertyValue(typeDescription);
			}
			else
			{
				List<string> scopeDescriptions = new List<string>();
				// Scope bits are tested independently, so a value can name several scopes. Their
				// order is always Local, Global, Universal.
				if ((criterionValue.GroupScope.Value & PropertyCriteria.GroupScopes.Local) != 0)
				{
					scopeDescriptions.Add(localizationContext.GetString(InjectableResourceId.Local));
				}
				if ((criterionValue.GroupScope.Value & PropertyCriteria.GroupScopes.Global) != 0)
				{
					scopeDescriptions.Add(localizationContext.GetString(InjectableResourceId.Global));
				}
				if ((criterionValue.GroupScope.Value & PropertyCriteria.GroupScopes.Universal) != 0)
				{
					scopeDescriptions.Add(localizationContext.GetString(InjectableResourceId.Universal));
				}

				string typeDescription = null;
				if (criterionValue.GroupType != null)
				{
					typeDescription = criterionValue.GroupType == PropertyCriteria.GroupType.Security
						? localizationContext.GetString(InjectableResourceId.Security)
						: localizationContext.GetString(InjectableResourceId.Distribution);
				}

				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < scopeDescriptions.Count; i++)
				{
					string scopeDescription = scopeDescriptions[i];
					if (i != 0)
					{
						// A comma goes before middle items and the localized "or" before the last.
						// For example, three scopes give "Local, Global or Universal", and two
						// give "Local or Global".
						if (i != scopeDescriptions.Count - 1)
						{
							builder.Append(", ");
						}
						else
						{
							builder.Append(" ");
							builder.Append(localizationContext.GetString(InjectableResourceId.Or));
							builder.Append(" ");
						}
					}
					// With a type present, each scope becomes one enclosed phrase such as "Global
					// Security". The type word is repeated for every scope rather than written
					// once.
					if (!String.IsNullOrEmpty(typeDescription))
					{
						string resultingDescription = String.Format(localizationContext.CultureInfo, "{0} {1}", scopeDescription, typeDescription);
						string enclosedResultingDescription = formatter.EnclosePropertyValue(resultingDescription);
						builder.Append(enclosedResultingDescription);
					}
					else
					{
						builder.Append(formatter.EnclosePropertyValue(scopeDescription));
					}
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// Handles the generic property/operator/value criterion. It first tries the special
		/// phrasing for boolean pseudo-attributes and otherwise builds "&lt;property&gt;
		/// &lt;operator&gt; &lt;value&gt; and/or &lt;value&gt;".
		/// </summary>
		private static string BuildPropertyOperatorValueCriterionDescription(SearchCriteriaLdapFilterStructure structure, PropertyOperatorValueCriterion criterion,
			IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			// A non-empty result from the boolean shortcut replaces the generic sentence entirely.
			string virtualAttributeDescription = TryBuildPropertyVirtualAttributeDescription(criterion, context, formatter);
			if (!String.IsNullOrEmpty(virtualAttributeDescription))
			{
				return virtualAttributeDescription;
			}

			StringBuilder builder = new StringBuilder();
			string displayName = context.GetPropertyDisplayName(criterion.PropertyName, structure.ObjectTypes);
			builder.Append(formatter.EnclosePropertyName(displayName));
			// Unsupported comparison operators throw inside GetComparisonOperator before any value
			// is described.
			string comparisonOperator = GetComparisonOperator(criterion.ComparisonOperator, context);
			builder.Append(" ");
			builder.Append(formatter.EncloseRelation(comparisonOperator));
			// Empty and not-empty tests take no operand, so the values list is not read at all.
			// The result is just "<property> is empty".
			if (criterion.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY ||
				criterion.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY)
			{
				return builder.ToString();
			}
			builder.Append(" ");

			IList<object> criterionValues = criterion.Values;
			LocalizationContext localizationContext = context.GetLocalizationContext();
			// Each value is rendered by BuildValueDescription using the property name, because
			// binary values are interpreted according to the attribute's schema.
			for (int i = 0; i < criterionValues.Count; i++)
			{
				string criterionValueDescription = BuildValueDescription(criterion.PropertyName, criterionValues[i], formatter, context);

				if (i != 0)
				{
					string logicalOperatorDescription = criterion.LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND
						? localizationContext.GetString(InjectableResourceId.And)
						: localizationContext.GetString(InjectableResourceId.Or);
					builder.Append(" ");
					builder.Append(logicalOperatorDescription);
					builder.Append(" ");
				}
				builder.Append(criterionValueDescription);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Renders one operand as display text and always encloses it with the formatter. A null
		/// value is shown as the localized Null text rather than an empty string.
		/// </summary>
		private static string BuildValueDescription(string propertyName, object value, OperationNameFormatter formatter, IFilterDescriptionContext context)
		{
			string stringValue;
			if (value == null)
			{
				stringValue = context.GetLocalizationContext().GetString(InjectableResourceId.Null);
			}
			else
			{
				byte[] binaryValue = value as byte[];
				if (binaryValue != null)
				{
					// The schema may return several attribute types for the name. Only the first
					// is consulted, and when none exist the syntax falls back to the enum default.
					var attributeTypes = context.GetNtdsServiceSchema().GetAttributeTypesByName(propertyName);
					NtdsSyntax attributeSyntax = attributeTypes.Count > 0 ? attributeTypes[0].NtdsAttributeSyntax.NtdsSyntax : default(NtdsSyntax);
					// A byte array is shown as a GUID only when the schema syntax is octet string
					// and the property is on the converter's well-known GUID list. Both conditions
					// are required.
					if (attributeSyntax == NtdsSyntax.OctetString && PropertyValueConverter.IsWellKnownGuidProperty(propertyName))
					{
						stringValue = PropertyValueConverter.GuidConverter.ConvertToDisplayString(value);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "logonHours"))
					{
						stringValue = PropertyValueConverter.GetLogonHoursConverter(context.GetLocalizationContext()).ConvertToDisplayString(value);
					}
					else
					{
						// Any other binary value falls back to formatted hex text.
						stringValue = Daldalio.Adaxes.Utils.Transform.ToFormattedHexString(binaryValue, 16);
					}
				}
				else
				{
					if (value is DateTime)
					{
						DateTime dateTimeValue = (DateTime)value;
						LocalizationContext localizationContext = context.GetLocalizationContext();
						// Dates are converted with the localization context before formatting.
						// Both the conversion and the culture used for ToString come from that
						// context.
						dateTimeValue = localizationContext.ConvertToLocalDateTime(dateTimeValue);
						stringValue = dateTimeValue.ToString(localizationContext.CultureInfo);
					}
					else
					{
						// Every remaining type relies on its own ToString, which does not use the
						// localization culture.
						stringValue = value.ToString();
					}
				}
			}
			return formatter.EnclosePropertyValue(stringValue);
		}

		/// <summary>
		/// Gives a friendlier sentence for a few virtual boolean search attributes. It applies only
		/// to an equal or not-equal criterion with exactly one boolean value, and returns null in
		/// every other case so the generic path runs.
		/// </summary>
		private static string TryBuildPropertyVirtualAttributeDescription(PropertyOperatorValueCriterion criterion, IFilterDescriptionContext context, OperationNameFormatter formatter)
		{
			if (criterion.ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL &&
				criterion.ComparisonOperator != ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL)
			{
				return null;
			}

			// Two or more values, or none at all, disqualify the shortcut.
			if (criterion.Values.Count != 1)
			{
				return null;
			}

			// The as-cast succeeds only for a boxed bool. A string such as "true" yields null here
			// and takes the generic path.
			bool? boolValue = criterion.Values[0] as bool?;
			if (boolValue == null)
			{
				return null;
			}

			bool value = boolValue.Value;
			// Not-equal is folded into the value, so the sentence always uses "is". For example,
			// adm-SearchAttrAccountDisabled with NOTEQUAL and true becomes "Account is Enabled".
			if (criterion.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL)
			{
				value = !value;
			}

			LocalizationContext localizationContext = context.GetLocalizationContext();
			StringComparer ordinalIgnoreCaseComparer = StringComparer.OrdinalIgnoreCase;
			// Attribute names are matched ordinally, ignoring case. The account-disabled attribute
			// reads as Disabled/Enabled; the others below read as Yes/No under their own labels.
			if (ordinalIgnoreCaseComparer.Equals(criterion.PropertyName, "adm-SearchAttrAccountDisabled"))
			{
				return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.Account)),
					formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
					formatter.EnclosePropertyValue(value ? localizationContext.GetString(InjectableResourceId.Disabled) : localizationContext.GetString(InjectableResourceId.Enabled)));
			}
			if (ordinalIgnoreCaseComparer.Equals(criterion.PropertyName, "adm-SearchAttrPasswordNotRequired"))
			{
				return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.NoPasswordRequired)),
					formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
					formatter.EnclosePropertyValue(value ? localizationContext.GetString(InjectableResourceId.Yes) : localizationContext.GetString(InjectableResourceId.No)));
			}
			if (ordinalIgnoreCaseComparer.Equals(criterion.PropertyName, "adm-SearchAttrPasswordNeverExpires"))
			{
				return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.PasswordNeverExpired)),
					formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
					formatter.EnclosePropertyValue(value ? localizationContext.GetString(InjectableResourceId.Yes) : localizationContext.GetString(InjectableResourceId.No)));
			}
			if (ordinalIgnoreCaseComparer.Equals(criterion.PropertyName, "adm-SearchAttrChangePasswordAtLogon"))
			{
				return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.MustChangePassword)),
					formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
					formatter.EnclosePropertyValue(value ? localizationContext.GetString(InjectableResourceId.Yes) : localizationContext.GetString(InjectableResourceId.No)));
			}
			if (ordinalIgnoreCaseComparer.Equals(criterion.PropertyName, "adm-SearchAttrReversiblePasswordEncryption"))
			{
				return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.StorePasswordReversible)),
					formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
					formatter.EnclosePropertyValue(value ? localizationContext.GetString(InjectableResourceId.Yes) : localizationContext.GetString(InjectableResourceId.No)));
			}
			if (ordinalIgnoreCaseComparer.Equals(criterion.PropertyName, "adm-SearchAttrSmartCardRequired"))
			{
				return String.Format(localizationContext.CultureInfo, "{0} {1} {2}", formatter.EnclosePropertyName(localizationContext.GetString(InjectableResourceId.SmartCardRequiredForLogon)),
					formatter.EncloseRelation(localizationContext.GetString(InjectableResourceId.Is)),
					formatter.EnclosePropertyValue(value ? localizationContext.GetString(InjectableResourceId.Yes) : localizationContext.GetString(InjectableResourceId.No)));
			}

			// An attribute that is boolean but not in this list returns null, so it is described
			// generically with its raw true/false value.
			return null;
		}

		/// <summary>
		/// Maps each supported comparison operator to its localized relation phrase. EMPTY and
		/// NOTEMPTY are included here even though the caller adds no operand after them.
		/// </summary>
		private static string GetComparisonOperator(ADM_COMPARISONOPERATOR_ENUM comparisonOperator, IFilterDescriptionContext context)
		{
			LocalizationContext localizationContext = context.GetLocalizationContext();
			switch (comparisonOperator)
			{
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EQUAL:
					return localizationContext.GetString(InjectableResourceId.Is);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEQUAL:
					return localizationContext.GetString(InjectableResourceId.IsNot);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY:
					return localizationContext.GetString(InjectableResourceId.IsEmpty);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY:
					return localizationContext.GetString(InjectableResourceId.NotEmpty);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_STARTWITH:
					return localizationContext.GetString(InjectableResourceId.StartWith);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTSTARTWITH:
					return localizationContext.GetString(InjectableResourceId.NotStartWith);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_ENDWITH:
					return localizationContext.GetString(InjectableResourceId.EndWith);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTENDWITH:
					return localizationContext.GetString(InjectableResourceId.NotEndWith);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_CONTAIN:
					return localizationContext.GetString(InjectableResourceId.Contain);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTCONTAIN:
					return localizationContext.GetString(InjectableResourceId.NotContain);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_LESSOREQUAL:
					return localizationContext.GetString(InjectableResourceId.LessOrEqual);
				case ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_GREATEROREQUAL:
					return localizationContext.GetString(InjectableResourceId.GreaterOrEqual);
				// Any operator not listed, for example one added to the enum later, throws
				// NotSupportedException.
				default:
					throw new NotSupportedException();
			}
		}
	}
}

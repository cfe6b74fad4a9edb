using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;

using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	internal class AzureADCriteria2LdapFilterConverter : Criteria2LdapFilterConverterBase
	{
		private class NameFilterBuilder : StringPropertyItemFilterBuilder
		{
			/// <summary>
			/// Stored names may carry an "|ID:" tail after the visible name, so each operator
			/// matches both the tailed form and the plain form.
			/// </summary>
			private const string valueSuffix = "|ID:*";
			private const string containsSeparatorValue = "*|ID:*";

			public NameFilterBuilder(Func<string, string> propertyConverter) : base(propertyConverter)
			{ }

#pragma warning disable AV1521
			/// <summary>
			/// Equal is true for either "value|ID:*" or an exact plain match, so OR joins the two.
			/// </summary>
			protected override void AddEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(|");
				AddOperatorFilterCore(item, "=", (value) => value + valueSuffix, false, context, result);
				base.AddEqualOperatorFilter(item, context, result);
				result.Append(")");
			}

			protected override void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				// Not equal must exclude both forms, so AND joins the two negated filters.
				result.Append("(&");
				AddOperatorFilterCore(item, "=", (value) => value + valueSuffix, true, context, result);
				base.AddNotEqualOperatorFilter(item, context, result);
				result.Append(")");
			}

			protected override void AddStartsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				// A plain starts-with match is only kept for values without the separator;
				// otherwise "ab" would also match the tail of "ab|ID:x" twice over, and a value
				// could match on text inside the tail.
				result.Append("(|");
				AddOperatorFilterCore(item, "=", (value) => value + containsSeparatorValue, false, context, result);

				result.Append("(&");
				base.AddStartsWithOperatorFilter(item, context, result);
				AddNotContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append(")");
			}

			protected override void AddContainsOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(|");
				// Example: value "ab" yields "*ab*|ID:*" for tailed names, so "ab" must occur
				// before the separator.
				AddOperatorFilterCore(item, "=", (value) => "*" + value + containsSeparatorValue, false, context, result);

				result.Append("(&");
				base.AddContainsOperatorFilter(item, context, result);
				AddNotContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append(")");
			}

			protected override void AddNotContainsOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				// Not contains splits by form: tailed names are tested only on the text before the
				// separator, plain names on the whole value.
				result.Append("(|");

				result.Append("(&");
				AddOperatorFilterCore(item, "=", (value) => "*" + value + containsSeparatorValue, true, context, result);
				AddContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append("(&");
				AddOperatorFilterCore(item, "=", (value) => "*" + value + "*", true, context, result);
				AddNotContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append(")");
			}

			protected override void AddEndsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(|");
				// Ends with, for tailed names, means the visible part ends with the value, i.e.
				// "*value|ID:*".
				AddOperatorFilterCore(item, "=", (value) => "*" + value + valueSuffix, false, context, result);

				result.Append("(&");
				base.AddEndsWithOperatorFilter(item, context, result);
				AddNotContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append(")");
			}

			protected override void AddNotEndsWithOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				// Same split as not contains, using the ends-with patterns.
				result.Append("(|");

				result.Append("(&");
				AddOperatorFilterCore(item, "=", (value) => "*" + value + valueSuffix, true, context, result);
				AddContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append("(&");
				AddOperatorFilterCore(item, "=", (value) => "*" + value, true, context, result);
				AddNotContainSeparatorFilter(item.Property, result);
				result.Append(")");

				result.Append(")");
			}
#pragma warning restore AV1521

			private void AddContainSeparatorFilter(string propertyName, StringBuilder result)
			{
				AddPropertyOperatorValueFilter(propertyName, "=", containsSeparatorValue, false, result);
			}

			private void AddNotContainSeparatorFilter(string propertyName, StringBuilder result)
			{
				AddPropertyOperatorValueFilter(propertyName, "=", containsSeparatorValue, true, result);
			}
		}

		private class MailEnabledFilterBuilder : BoolVirtualPropertyFilterBuilder
		{
#pragma warning disable AV1532
			public MailEnabledFilterBuilder() : base(null) { }
#pragma warning restore AV1532

			protected override void AddTrueValueFilter(ConvertCriteriaContext context, System.Text.StringBuilder result)
			{
				/// In case if MailEnabled is <c>True</c> then we need override synced groups for older versions of azure ad
				/// and look into msExchRecipientTypeDetails attribute because they don't have adm-AzureGroupType attribute
				/// All supported values:
				/// 1  - Universal Security Group
				/// 2  - Universal Distribution Group
				/// 128 - Dynamic Distribution Group
				result.Append("(|");
				// 128 in msExchRecipientTypeDetails marks a dynamic distribution group, which
				// covers groups that lack adm-AzureGroupType.
				result.Append(FilterBuilder.Create("msExchRecipientTypeDetails", 128L.ToString(CultureInfo.InvariantCulture)));

				/// For all newer groups with non-null azure group different azure attributes
				result.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Microsoft365).ToString(CultureInfo.InvariantCulture)));
				result.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.MailEnabledSecurity).ToString(CultureInfo.InvariantCulture)));
				result.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Distribution).ToString(CultureInfo.InvariantCulture)));
				result.Append(")");
			}
		}

		private class GroupTypeFilterBuilder : StringEnumVirtualPropertyFilterBuilder
		{

			protected override string GetValueFilter(string value, bool addNegation, ConvertCriteriaContext context)
			{
				// A null from the value lookup means the group type is unknown; null is returned
				// without negation so the caller decides how to treat it.
				var filter = GetValueFilter(value);
				if (filter == null)
				{
					return null;
				}

				if (addNegation)
				{
					filter = FilterBuilder.CreateNegation(filter);
				}

				return filter;
			}

			/// <summary>
			/// Group types returned by Lorverio.
			/// 1) Synced group
			///   UI group type is determinded by adm-AzureGroupType and/or adm-AzureSecurityEnabled (Found in Ado object)
			/// 		- If adm-AzureGroupType is null and msExchRecipientTypeDetails is null - then this group is native Office365 group. UI type is "System"
			/// 		- If adm-AzureGroupType is null and msExchRecipientTypeDetails is "Dynamic Distribution Group" - then this group is synced "Distribution group". Logic from pt. 2)
			/// 		- If adm-AzureGroupType is 1 | 3 | 2 and adm-AzureSecurityEnabled is "TRUE" - then this group is synced "Security group". Logic from pt. 2)
			/// 		- If adm-AzureGroupType is 1 | 3 | 2 and adm-AzureSecurityEnabled is "FALSE" - then this group is synced "Distribution group". Logic from pt. 2)
			/// 				** The difference msExchRecipientTypeDetails and adm-AzureGroupType (https://github.com/OfficeDev/O365-Import-Export-
			/// 				Tool/blob/master/ExportEXOCmdlets/ExportEXOCmdlets/EXOCmdletHelper.cs)
			/// 				** Discussion with Microsoft regarding synced dist group: https://answers.microsoft.com/en-us/msoffice/forum/all/active-directory-sync-doesnt-write-exchange/df6e0a57-c210-40b1-b179-9da71873be60
			/// 				** De facto Microsoft ignore this group type (at least it looks like that). Only security groups are populated to metaverse and then synced to Azure. 
			/// 				Distribution groups are filtered out by start rule in on-prem. It seems that they don't want to have synced distribution groups at all
			/// 2) Native group
			/// 		- Show msExchRecipientTypeDetails == "Dynamic Distribution Group" - Distribution group
			/// 		- Show adm-AzureGroupType == 1 - Microsoft 365
			/// 		- Show adm-AzureGroupType == 2 - Distribution
			/// 		- Show (adm-AzureGroupType == 1 | 3 | 2) & adm-AzureSecurityEnabled == "TRUE" - Security
			/// 		- Show adm-AzureGroupType == 3 - Security
			/// 		- Show (< msExchRecipientTypeDetails == "Dynamic Distribution Group" || adm-AzureGroupType == 1 | 3 | 2 > ) & adm-AzureSecurityEnabled == "TRUE" - Mail-enabled Security
			/// 
			/// For the on-prem Lorverio show UI (azure admin type) the same as off-prem azure UI Admin type.
			/// Note that custom query that screws native types (not simple offprem logic)
			/// </summary>
			/// <param name="value"></param>
			private static string GetValueFilter(string value)
			{
				var comparer = StringComparer.OrdinalIgnoreCase;

				/// "security" , "mail-enabled security" synced security groups.
				if (comparer.Equals(value, "security"))
				{
					return FilterBuilder.Create("adm-AzureSecurityEnabled", "TRUE");
				}

				/// Synced security groups has two options:
				/// 1. adm-AzureGroupType == 1 | 3 | 2 and adm-AzureSecurityEnabled = "FALSE"
				/// 2. adm-AzureGroupType == NULL and mail == NULL
				/// For both UI type "Distribution"
				if (comparer.Equals(value, "distribution") || comparer.Equals(value, "mail-enabled distribution"))
				{
					// Distribution matches group type Distribution, or Microsoft 365 groups that
					// are not security-enabled.
					var twoAzureTypesQuery = FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Distribution).ToString("D"));
					var threeAzureTypesQuery = FilterBuilder.CombineWithAnd(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Microsoft365).ToString("D")),
						FilterBuilder.CreateNegation(FilterBuilder.Create("adm-AzureSecurityEnabled", "TRUE")));
					return FilterBuilder.CombineWithOr(twoAzureTypesQuery, threeAzureTypesQuery);
				}

				if (comparer.Equals(value, "microsoft 365"))
				{
					return FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Microsoft365).ToString("D"));
				}

				/// Group is system when the group is synced; msExchRecipientTypeDetails is null and adm-AzureGroupType is null
				if (comparer.Equals(value, "system"))
				{
					// These on-premises group kinds have no cloud counterpart, so each maps to a
					// filter that matches no object.
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "local security"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "local distribution"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "global security"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "global distribution"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "universal security"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "universal distribution"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "local"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "global"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "universal"))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				if (comparer.Equals(value, "mail-enabled"))
				{
					/// See MailEnabledFilterBuilder enabler logic for the short description
					var builder = new StringBuilder();
					builder.Append("(|");
					builder.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Microsoft365).ToString("D")));
					builder.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Distribution).ToString("D")));
					builder.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.MailEnabledSecurity).ToString("D")));
					builder.Append(")");
					return builder.ToString();
				}

				// Mail-enabled security is a security-enabled Microsoft 365 group or any
				// role-assignable group.
				if (comparer.Equals(value, "mail-enabled security"))
				{
					var builder = new StringBuilder();
					builder.Append("(|");
					builder.Append("(&");
					builder.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.Microsoft365).ToString("D")));
					builder.Append(FilterBuilder.Create("adm-AzureSecurityEnabled", "TRUE"));
					builder.Append(")");
					builder.Append(FilterBuilder.Create("adm-AzureGroupType", ((int)Interop.Adsi.AzureADGroupType.MailEnabledSecurity).ToString("D")));
					builder.Append(")");
					return builder.ToString();
				}

				// Any other value gives null.
				return null;
			}
		}

		private class PwdLastSetFilterBuilder : TimestampPropertyFilterBuilder
		{
			public PwdLastSetFilterBuilder(Func<string, string> propertyConverter) : base(propertyConverter) { }

			/// <summary>
			/// Extends the inherited method by adding a filter that excludes users with the "change password at logon" flag.
			/// For any timestamp conditions, the "change password at logon" flag must not be set; 
			/// otherwise, they would return some irrelevant objects.
			/// </summary>
			protected override void AddGreaterOrEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(&");
				base.AddGreaterOrEqualOperatorFilter(item, context, result);
				AddNotMustChangePwdAtLogon(result);
				result.Append(")");
			}

			/// <summary>
			/// Extends the inherited method by adding a filter that excludes users with the "change password at logon" flag.
			/// For any timestamp conditions, the "change password at logon" flag must not be set; 
			/// otherwise, they would return some irrelevant objects.
			/// </summary>
			protected override void AddWillOccurInExactly(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(&");
				base.AddWillOccurInExactly(item, context, result);
				AddNotMustChangePwdAtLogon(result);
				result.Append(")");
			}

			/// <summary>
			/// Extends the inherited method by adding a filter that excludes users with the "change password at logon" flag.
			/// For any timestamp conditions, the "change password at logon" flag must not be set; 
			/// otherwise, they would return some irrelevant objects.
			/// </summary>
			protected override void AddOccurredLessThanFilter(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(&");
				base.AddOccurredLessThanFilter(item, context, result);
				AddNotMustChangePwdAtLogon(result);
				result.Append(")");
			}

			/// <summary>
			/// Extends the inherited method by adding a filter that excludes users with the "change password at logon" flag.
			/// For any timestamp conditions, the "change password at logon" flag must not be set; 
			/// otherwise, they would return some irrelevant objects.
			/// </summary>
			protected override void AddOccurredAgoExactly(SimpleCriteriaItem item, ConvertCriteriaContext context,
				StringBuilder result)
			{
				result.Append("(&");
				base.AddOccurredAgoExactly(item, context, result);
				AddNotMustChangePwdAtLogon(result);
				result.Append(")");
			}

			/// <summary>
			/// Unspecified also includes users flagged to change password at logon, because their
			/// timestamp is not meaningful.
			/// </summary>
			protected override void AddIsUnspecifiedFilter(string property, StringBuilder result)
			{
				result.Append("(|");
				base.AddIsUnspecifiedFilter(property, result);

				//value of 'change password at logon' variable is int.MinValue
				result.Append(FilterBuilder.CreateBitAndMatch(AttributeNames.UserAccountControl, int.MinValue));
				result.Append(")");
			}

			private static void AddNotMustChangePwdAtLogon(StringBuilder result)
			{
				result.Append("(!");
				result.Append(FilterBuilder.CreateBitAndMatch(AttributeNames.UserAccountControl, int.MinValue));
				result.Append(")");
			}
		}

		private class OnPremiseValueAwareDNAttributeFilterBuilder : DNAttributeFilterBuilder
		{
			public OnPremiseValueAwareDNAttributeFilterBuilder(string attributeName, bool direct)
				: base(attributeName, direct, null, ConvertValue)
			{ }

			protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator,
				bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				var onPremiseDns = new List<object>(values.Length);
				var cloudDns = new List<object>(values.Length);

				foreach (object value in values)
				{
					string dn = value as string;
					// A value that is not a string makes the whole criteria invalid rather than
					// being skipped.
					if (dn == null)
						throw CreateInvalidCriteriaException();

					var domain = context.GetObjectDomain(dn);
					if (domain != null)
					{
						if (domain.DirectoryType == DirectoryType.AzureAD)
						{
							cloudDns.Add(dn);
						}
						else
						{
							onPremiseDns.Add(dn);
						}
					}
				}

				// Values whose domain cannot be resolved are dropped silently; if none remain, the
				// filter matches nothing, or everything when negated.
				if (onPremiseDns.Count == 0 && cloudDns.Count == 0)
				{
					AddNoObjectFilter(addNegation, result);
					return;
				}

				// Negation wraps the whole combined expression, so the base calls are always made
				// with addNegation false to avoid negating twice.
				if (addNegation)
				{
					result.Append("(!");
				}

				// When values fall on both sides, the cloud and on-premises branches are joined
				// with OR; a lone side is written without the wrapper so the filter stays minimal.
				bool useTwoOperands = (onPremiseDns.Count != 0 && cloudDns.Count != 0);
				if (useTwoOperands)
				{
					result.Append("(|");
				}

				if (onPremiseDns.Count != 0)
				{
					// On-premises DNs only match objects that have no onPremisesObjectGuid, so
					// synced copies of on-premises objects are excluded from this branch.
					result.Append("(&");
					result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("onPremisesObjectGuid"));
					base.AddEqualOperatorFilter(property, onPremiseDns.ToArray(),
						logicalOperator, false, typeInfo, context, result);
					result.Append(")");
				}

				if (cloudDns.Count != 0)
				{
					base.AddEqualOperatorFilter(property, cloudDns.ToArray(),
						logicalOperator, false, typeInfo, context, result);
				}

				if (useTwoOperands)
				{
					result.Append(")");
				}

				if (addNegation)
				{
					result.Append(")");
				}
			}

			/// <summary>
			/// If the DN cannot be converted to the internal form, the original value is used as
			/// is.
			/// </summary>
			private static string ConvertValue(string value, ConvertCriteriaContext context) => 
				((AzureADConvertCriteriaContext)context).BackendStore.DNConvert.ToInternalDN(value) ?? value;
		}

		/// <summary>
		/// The owners filter builder
		/// </summary>
		private class OwnersFilterBuilder : OwnersFilterBuilderBase
		{
			public OwnersFilterBuilder(bool includeParentGroups, Func<string, ConvertCriteriaContext, string> valueConverter) : base(includeParentGroups, valueConverter)
			{
			}

			/// <summary>
			/// Always <see cref="Directory.DirectoryType.Azure"/>.
			/// </summary>
			protected override DirectoryType DirectoryType => DirectoryType.AzureAD;

			protected override void AddEmptyOperatorFilter(
				string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				// For a single group type only adm-AzureManagedBy holds owners; other single types
				// rely on the backend owners list and match nothing if it has no filter.
				if (typeInfo.IsForSingleType())
				{
					if (typeInfo.ForType(ObjectClassNames.Group))
					{
						AddPropertyOperatorValueFilter("adm-AzureManagedBy", "=", "*", isEmpty, result);
						return;
					}

					if (!AddFilterBackendOwnersEmptyFilter(isEmpty, context, result))
					{
						AddNoObjectFilter(isEmpty, result);
					}
				}

				else
				{
					// For mixed types, empty needs both owner sources empty (AND), non-empty needs
					// either one (OR).
					if (isEmpty)
					{
						result.Append("(&");
						result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("adm-AzureManagedBy"));

						AddFilterBackendOwnersEmptyFilter(true, context, result);

						result.Append(")");
					}
					else
					{
						result.Append("(|");
						result.Append(FilterBuilder.CreateAttributeHasValueFilter("adm-AzureManagedBy"));

						AddFilterBackendOwnersEmptyFilter(false, context, result);

						result.Append(")");
					}
				}
			}

			[SuppressMessage("Roslynator", "RCS1163")]
			protected override void AddEqualOperatorFilter(IDictionary<Guid, string> ownerGuid2DNs, bool addNegation,
				ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
			{
				// Negation wraps the whole OR, so each adm-AzureManagedBy term is written
				// without it.
				if (addNegation)
				{
					result.Append("(!");
				}

				result.Append("(|");
				bool filterCreated = false;
				if (typeInfo.ForType(ObjectClassNames.Group))
				{
					var ownerSyntax = ServiceDirectorySchemaProvider.Schema.GetSyntax(SyntaxType.DN);
					foreach (var pair in ownerGuid2DNs)
					{
						string dnStr = ToFilterValue(pair.Value, ownerSyntax, null, context);
						AddPropertyOperatorValueFilter("adm-AzureManagedBy", "=", dnStr, false, result);
						filterCreated = true;
					}
				}

				// The owners list is also checked for non-group types or when groups are mixed
				// with other types.
				if (!typeInfo.ForType(ObjectClassNames.Group) || !typeInfo.IsForSingleType())
				{
					filterCreated |= AddEqualAdmManagedByListGuidsFilter(ownerGuid2DNs, context, result);
				}

				// The OR must have at least one operand; a never-matching filter is used when no
				// owner term was produced.
				if (!filterCreated)
				{
					result.Append("(!(objectClass=*))");
				}

				result.Append(")");

				if (addNegation)
				{
					result.Append(")");
				}
			}
		}

		private class GuestFilterBuilder : BoolVirtualPropertyFilterBuilder
		{
			public GuestFilterBuilder() : base(null) { }

			protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				// Guest users are stored with userType 1.
				AddPropertyOperatorValueFilter("userType", "=",
					1.ToString(CultureInfo.InvariantCulture),
					false, result);
			}
		}

		private class DenyDeleteMoveFilterBuilder : BoolVirtualPropertyFilterBuilder
		{
			public DenyDeleteMoveFilterBuilder() : base(null) { }

			protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
			{
				// True matches the domain root and the deleted-objects container, which cannot be
				// deleted or moved.
				result.Append(FilterBuilder.CreateObjectTypesFilter(new[] { "adm-AzureDomainDns", "adm-AzureDeletedObjectContainer" }));
			}
		}

		/// <summary>
		/// One shared instance; the custom object type filters are built once at type
		/// initialization and only read afterwards.
		/// </summary>
		private static readonly AzureADCriteria2LdapFilterConverter instance = new AzureADCriteria2LdapFilterConverter();
		private static readonly Dictionary<string, string> customObjectTypeFilters = CreateCustomObjectTypeFilters();

		#region Private methods to implement Singleton

		public static AzureADCriteria2LdapFilterConverter Instance { get { return instance; } }

		private static Dictionary<string, string> CreateCustomObjectTypeFilters()
		{
			var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			// Users exclude accounts that are room or equipment mailboxes, which have their own
			// object types below.
			dict.Add(ObjectClassNames.User, "(&"
				+ FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureSyncedUser)
				+ "(!" + FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", (long)(Adsi.Exchange.RecipientTypeDetails.RoomMailbox | Adsi.Exchange.RecipientTypeDetails.EquipmentMailbox)) + "))");

			dict.Add("adm-RoomMailbox", "(&"
				+ FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureSyncedUser)
				+ FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", (long)Adsi.Exchange.RecipientTypeDetails.RoomMailbox) + ")");
				
			dict.Add("adm-EquipmentMailbox", "(&"
				+ FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureSyncedUser)
				+ FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", (long)Adsi.Exchange.RecipientTypeDetails.EquipmentMailbox) + ")");

			dict.Add(ObjectClassNames.Group, FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureSyncedGroup));
			dict.Add(ObjectClassNames.OrganizationalUnit, FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureOrganizationalUnit));
			dict.Add(ObjectClassNames.DomainDns, FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureDomainDns));

			// Domain and domainDNS both map to the cloud domain object class.
			dict.Add(ObjectClassNames.Domain,
				FilterBuilder.CreateObjectTypeFilter(ObjectClassNames.AdmAzureDomainDns));

			return dict;
		}

		#endregion

		#region Overridden methods from Criteria2LdapFilterConverterBase

		protected override void AddFilter(Criteria.Criteria criteria,
			ConvertCriteriaContext context, StringBuilder result)
		{
			// Outside a tombstone search, deleted cloud objects flagged with adm-AzureIsDeleted
			// are ANDed out of every result.
			if (context.SearchInTombstone)
			{
				base.AddFilter(criteria, context, result);
			}
			else
			{
				result.Append("(&");
				base.AddFilter(criteria, context, result);

				if (!context.SearchInTombstone)
				{
					result.Append("(!");
					result.Append(FilterBuilder.Create("adm-AzureIsDeleted", "TRUE"));
					result.Append(")");
				}

				result.Append(")");
			}
		}

		protected override void AddAdvancedItemFilter(AdvancedCriteriaItem item,
			ConvertCriteriaContext context, StringBuilder result)
		{
			// Advanced criteria are not supported here and match no object.
			result.Append("(!(objectClass=*))");
		}

		protected override void AddObjectTypeFilter(string objectType,
			ConvertCriteriaContext context, StringBuilder result)
		{
			string customFilter;
			// Lookup ignores case; types without a custom entry fall back to a plain object type
			// filter.
			if (customObjectTypeFilters.TryGetValue(objectType, out customFilter))
			{
				result.Append(customFilter);
			}
			else
			{
				result.Append(FilterBuilder.CreateObjectTypeFilter(objectType));
			}
		}

		protected override string ConvertPropertyName(string origName)
		{
			return AzureADAttributeMap.ToBackendAttribute(origName);
		}

		protected override Criteria2LdapFilterConverterBase.SimpleItemFilterBuilderProvider
			CreateSimpleItemFilterBuilderProvider()
		{
			SimpleItemFilterBuilderProvider provider = base.CreateSimpleItemFilterBuilderProvider();
			provider.SyntaxSpecificBuilders.Add(SyntaxType.DN,
				new DNAttributeFilterBuilder(null, true, ConvertPropertyName, ConvertDNValue));

			provider.PropertySpecificBuilders.Add("pwdLastSet", new PwdLastSetFilterBuilder(ConvertPropertyName));

			provider.PropertySpecificBuilders.Add(AttributeNames.CN,
				new NameFilterBuilder(ConvertPropertyName));
			provider.PropertySpecificBuilders.Add(AttributeNames.Name,
				new NameFilterBuilder(ConvertPropertyName));

			// Change password at logon reads the sign bit of userAccountControl.
			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrChangePasswordAtLogon,
				new UserAccountControlFilterBuilder(
					(ADS_USER_FLAG_ENUM)int.MinValue));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrMailEnabled,
				new MailEnabledFilterBuilder());

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrGroupType,
				new GroupTypeFilterBuilder());

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrMembershipType,
				new MembershipTypeFilterBuilder("adm-ObjectID"));

			// Member and manager searches use the on-premises-aware builder so DNs from
			// on-premises domains are matched only on objects that are not synced copies.
			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrMembers,
				new OnPremiseValueAwareDNAttributeFilterBuilder("member", false));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDirectMembers,
				new OnPremiseValueAwareDNAttributeFilterBuilder("member", true));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrMemberOf,
				new DNAttributeFilterBuilder("memberOf", false, ConvertPropertyName, ConvertDNValue));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDirectMemberOf,
				new DNAttributeFilterBuilder("memberOf", true, ConvertPropertyName, ConvertDNValue));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrSubordinates,
				new DNAttributeFilterBuilder("directReports", false, ConvertPropertyName, ConvertDNValue));

			provider.PropertySpecificBuilders.Add(
				"manager",
				new OnPremiseValueAwareDNAttributeFilterBuilder("manager", true));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrAllManagers,
				new OnPremiseValueAwareDNAttributeFilterBuilder("manager", false));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDirectOwners,
				new OwnersFilterBuilder(false, ConvertDNValue));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDirectManagedObjects,
				new DirectManagedObjectsFilterBuilder(AdmProperties.AzureManagedObjects, ConvertDNValue));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrOwners,
				new OwnersFilterBuilder(true, ConvertDNValue));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrManagedObjects,
				new ManagedObjectsFilterBuilder("adm-ObjectID", false));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDirectoryType,
				new DirectoryTypePropertyFilterBuilder(DirectoryType.AzureAD));

			// Lockout is never set for cloud objects: true matches nothing, false matches
			// everything.
			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrLockout,
				new DummyBoolPropertyFilterBuilder("(!(objectClass=*))", "(objectClass=*)"));

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrGuest,
				new GuestFilterBuilder());

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDenyDelete,
				new DenyDeleteMoveFilterBuilder());

			provider.PropertySpecificBuilders.Add(
				AdmProperties.SearchAttrDenyMove,
				new DenyDeleteMoveFilterBuilder());

			return provider;
		}

		private static string ConvertDNValue(string value, ConvertCriteriaContext context)
		{
			var azureContext = (AzureADConvertCriteriaContext)context;

			var backendStore = azureContext.BackendStore;
			ManagedDomain domain = azureContext.GetObjectDomain(value);
			// DNs from unknown domains are passed through unchanged.
			if (domain == null)
			{
				return value;
			}

			// DNs from an on-premises AD domain stay unchanged unless that domain hides its synced
			// objects; everything else is converted to the internal DN, falling back to the
			// original if conversion returns null.
			if (domain.DirectoryType == DirectoryType.OnPremise &&
				!backendStore.ManagedDomain.DomainsToHideSyncedObjectsFrom.Contains(domain.Name))
			{
				return value;
			}

			return backendStore.DNConvert.ToInternalDN(value) ?? value;
		}
		#endregion
	}
}

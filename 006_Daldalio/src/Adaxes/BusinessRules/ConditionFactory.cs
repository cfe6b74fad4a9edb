/*
 * Translates between the object-class strings stored for business rule conditions and the
 * condition classes that implement them, and creates conditions from those strings.
 * GetConditionType and GetConditionObjectClass are inverse tables over the same 29 pairs, so a
 * pair added to one must be added to the other for a condition to round-trip from object class to
 * instance and back. Create looks up the type and builds the instance through reflection, passing
 * a client context and a pipelined flag. Any string or type outside the tables raises
 * NotImplementedException.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.BusinessRules
{
			/// <summary>
			/// Factory class to construct conditions.
			/// </summary>
			internal static class ConditionFactory
			{
				/// <summary>
				/// Resolves an object-class string to the condition class that Create will
				/// instantiate.
				/// </summary>
				public static Type GetConditionType(string objectClass)
				{
					// The switch compares strings exactly and case-sensitively, so
					// "adm-LocationCondition" resolves but "ADM-LocationCondition" does not; a
					// null objectClass matches no case and reaches the default throw.
					switch (objectClass)
					{
						case "adm-AttributeOperatorValueCondition":
							return typeof(AttributeOperatorValueCondition);
						case "adm-AccountStatusCondition":
							return typeof(AccountStatusCondition);
						case "adm-LocationCondition":
							return typeof(LocationCondition);
						case "adm-AttributeChangedCondition":
							return typeof(AttributeChangedCondition);
						case "adm-GroupMembershipCondition":
							return typeof(GroupMembershipCondition);
						case "adm-OperationResultCondition":
							return typeof(OperationResultCondition);
						case "adm-TrusteeMembershipCondition":
							return typeof(TrusteeMembershipCondition);
						case "adm-TrusteeRoleCondition":
							return typeof(TrusteeRoleCondition);
						case "adm-TrusteeUserCondition":
							return typeof(TrusteeUserCondition);
						case "adm-TrusteeBusinessUnitCondition":
							return typeof(TrusteeBusinessUnitCondition);
						case "adm-BusinessUnitMembershipCondition":
							return typeof(BusinessUnitMembershipCondition);
						case "adm-MailboxEnabledCondition":
							return typeof(MailboxEnabledCondition);
						case "adm-MailEnabledCondition":
							return typeof(MailEnabledCondition);
						case "adm-AccountPasswordExpirationCondition":
							return typeof(AccountPasswordExpirationCondition);
						case "adm-InactiveAccountCondition":
							return typeof(InactiveAccountCondition);
						case "adm-ScriptCondition":
							return typeof(ScriptCondition);
						case "adm-AccountOptionsCondition":
							return typeof(AccountOptionsCondition);
						// The stored class name keeps the O365 spelling while the class is
						// M365LicenseCondition; GetConditionObjectClass maps that class back to
						// the same O365 string.
						case "adm-O365LicenseCondition":
							return typeof(M365LicenseCondition);
						case "adm-ParameterOperatorValueCondition":
							return typeof(ParameterOperatorValueCondition);
						case "adm-ObjectExistsCondition":
							return typeof(ObjectExistsCondition);
						case "adm-SpecificObjectCondition":
							return typeof(SpecificObjectCondition);
						case "adm-MemberAttributeOperatorValueCondition":
							return typeof(MemberAttributeOperatorValueCondition);
						case "adm-MemberBusinessUnitMembershipCondition":
							return typeof(MemberBusinessUnitMembershipCondition);
						case "adm-MemberGroupMembershipCondition":
							return typeof(MemberGroupMembershipCondition);
						case "adm-MemberSpecificObjectCondition":
							return typeof(MemberSpecificObjectCondition);
						case "adm-TrusteeOwnerCondition":
							return typeof(TrusteeOwnerCondition);
						case "adm-DestinationLocationCondition":
							return typeof(DestinationLocationCondition);
						case "adm-DirectoryTypeCondition":
							return typeof(DirectoryTypeCondition);
						case "adm-HasM365AccountCondition":
							return typeof(HasM365AccountCondition);
						// Unknown object classes throw rather than return null, so Create never
						// passes a null type to Activator.
						default:
							throw new NotImplementedException();
					}
				}

				/// <summary>
				/// Returns the object-class string for a condition instance, the reverse of
				/// GetConditionType.
				/// </summary>
				public static string GetConditionObjectClass(IAdmCondition condition)
				{
					// A null condition is rejected here, before the GetType call below would fail
					// on it.
					if (condition == null)
						throw new ArgumentNullException("condition");

					// Each check below compares the runtime type for exact equality, so an
					// instance of a class derived from one of these types matches none of them and
					// falls through to the throw.
					Type conditionType = condition.GetType();

					if (typeof(AttributeOperatorValueCondition) == conditionType)
						return "adm-AttributeOperatorValueCondition";
					if (typeof(AccountStatusCondition) == conditionType)
						return "adm-AccountStatusCondition";
					if (typeof(LocationCondition) == conditionType)
						return "adm-LocationCondition";
					if (typeof(AttributeChangedCondition) == conditionType)
						return "adm-AttributeChangedCondition";
					if (typeof(GroupMembershipCondition) == conditionType)
						return "adm-GroupMembershipCondition";
					if (typeof(OperationResultCondition) == conditionType)
						return "adm-OperationResultCondition";
					if (typeof(TrusteeMembershipCondition) == conditionType)
						return "adm-TrusteeMembershipCondition";
					if (typeof(TrusteeRoleCondition) == conditionType)
						return "adm-TrusteeRoleCondition";
					if (typeof(TrusteeUserCondition) == conditionType)
						return "adm-TrusteeUserCondition";
					if (typeof(TrusteeBusinessUnitCondition) == conditionType)
						return "adm-TrusteeBusinessUnitCondition";
					if (typeof(BusinessUnitMembershipCondition) == conditionType)
						return "adm-BusinessUnitMembershipCondition";
					if (typeof(MailboxEnabledCondition) == conditionType)
						return "adm-MailboxEnabledCondition";
					if (typeof(MailEnabledCondition) == conditionType)
						return "adm-MailEnabledCondition";
					if (typeof(AccountPasswordExpirationCondition) == conditionType)
						return "adm-AccountPasswordExpirationCondition";
					if (typeof(InactiveAccountCondition) == conditionType)
						return "adm-InactiveAccountCondition";
					if (typeof(ScriptCondition) == conditionType)
						return "adm-ScriptCondition";
					if (typeof(AccountOptionsCondition) == conditionType)
						return "adm-AccountOptionsCondition";
					if (typeof(M365LicenseCondition) == conditionType)
						return "adm-O365LicenseCondition";
					if (typeof(ParameterOperatorValueCondition) == conditionType)
						return "adm-ParameterOperatorValueCondition";
					if (typeof(ObjectExistsCondition) == conditionType)
						return "adm-ObjectExistsCondition";
					if (typeof(SpecificObjectCondition) == conditionType)
						return "adm-SpecificObjectCondition";
					if (typeof(MemberAttributeOperatorValueCondition) == conditionType)
						return "adm-MemberAttributeOperatorValueCondition";
					if (typeof(MemberBusinessUnitMembershipCondition) == conditionType)
						return "adm-MemberBusinessUnitMembershipCondition";
					if (typeof(MemberGroupMembershipCondition) == conditionType)
						return "adm-MemberGroupMembershipCondition";
					if (typeof(MemberSpecificObjectCondition) == conditionType)
						return "adm-MemberSpecificObjectCondition";
					if (typeof(TrusteeOwnerCondition) == conditionType)
						return "adm-TrusteeOwnerCondition";
					if (typeof(DestinationLocationCondition) == conditionType)
						return "adm-DestinationLocationCondition";
					if (typeof(DirectoryTypeCondition) == conditionType)
						return "adm-DirectoryTypeCondition";
					if (typeof(HasM365AccountCondition) == conditionType)
						return "adm-HasM365AccountCondition";

					// Reached for any condition type without a pair above.
					throw new NotImplementedException();
				}

				/// <summary>
				/// Builds a condition from its object class; the client context and pipelined flag
				/// go to the chosen class's constructor, as DestinationLocationCondition and
				/// DirectoryTypeCondition accept them.
				/// </summary>
				public static IAdmCondition Create(string objectClass, ClientContext clientContext, bool pipelined)
				{
					// Activator picks a constructor taking a ClientContext and a bool, so every
					// mapped type needs one, or the call fails with MissingMethodException; the
					// cast to IAdmCondition throws InvalidCastException if a mapped type does not
					// implement it.
					return (IAdmCondition)Activator.CreateInstance(GetConditionType(objectClass), clientContext, pipelined);
				}
			}
}

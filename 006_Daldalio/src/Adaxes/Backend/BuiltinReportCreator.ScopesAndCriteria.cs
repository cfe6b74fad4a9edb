/*
 * Assembles parts of built-in report configurations: request parameters, report scopes, search
 * criteria and script-driven custom columns. The AddParameter and AddScope helpers each ask the
 * configuration to create an object of a given type, fill in its titles, selection criteria and
 * predefined choices, then hand it to a local Add. Each Add appends by rebuilding the
 * configuration's array, so the order of calls is the order in the result. CriteriaBuilder only
 * returns new Criteria or criteria items for callers to combine. Columns returns configured custom
 * columns to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Backend
{
	abstract partial class BuiltinReportCreator : BuiltinConfigObjectCreator
	{
		private static partial class AddParameter
		{
			#region RequestTargetObject

			/// <summary>
			/// Adds a required, single-selection directory-object parameter labelled with the
			/// TargetObjectParam string. The picker accepts eight object classes, and one
			/// predefined choice, labelled with the MyAccount string, carries the
			/// "%distinguishedName%" template.
			/// </summary>
			public static void RequestTargetObject(IAdmReportConfiguration config, string paramName)
			{
				IAdmReportParameter param = config.CreateParameter(ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT);
				param.Name = paramName;
				param.DisplayName = ReportStrings.TargetObjectParam;

				// The parameter was created with the DIRECTORYOBJECT type, so it is cast to reach
				// the directory-object settings; the cast throws InvalidCastException if the
				// created object does not implement that interface.
				IAdmParameterDirectoryObject dop = (IAdmParameterDirectoryObject)param;
				dop.AllowEmptyValue = false;
				dop.Separator = String.Empty;

				// The adm- mailbox classes are listed next to plain user, so those mailbox kinds
				// can also be picked as the target.
				dop.SelectObjectParameters.SetCriteria(new Criteria()
					.AddType("user")
					.AddType("adm-RoomMailbox")
					.AddType("adm-EquipmentMailbox")
					.AddType("adm-LinkedMailbox")
					.AddType("computer")
					.AddType("contact")
					.AddType("group")
					.AddType("organizationalUnit")
				);
				dop.SelectObjectParameters.AllowMultipleSelection = false;

				var po = dop.CreatePredefinedObject();
				po.ObjectReference = new AdmObjectReference();
				po.ObjectReference.Template = "%distinguishedName%";
				po.DisplayText = ReportStrings.MyAccount;

				// Assigning a one-element array replaces any predefined objects the parameter had,
				// leaving only this choice.
				dop.PredefinedObjects = new IAdmPredefinedObject[] { po };

				// Appends after any parameters already on the configuration, so the caller's call
				// order sets the parameter order.
				Add(config, param);
			}

			#endregion

			#region Add()

			/// <summary>
			/// Appends one parameter. A null or empty array becomes a one-element array; otherwise
			/// the existing items are copied into a list sized n+1, p is added last, and a new
			/// array is written back (2 existing gives 3 with p third). The property must be
			/// reassigned because the new array is a separate object. Nothing checks for
			/// duplicates, so adding the same parameter twice gives two entries.
			/// </summary>
			public static void Add(IAdmReportConfiguration config, IAdmReportParameter p)
			{
				IAdmReportParameter[] arr = config.Parameters;
				if (arr == null || arr.Length == 0)
				{
					config.Parameters = new IAdmReportParameter[] { p };
					return;
				}

				List<IAdmReportParameter> lst = new List<IAdmReportParameter>(arr.Length + 1);
				lst.AddRange(arr);
				lst.Add(p);
				config.Parameters = lst.ToArray();
			}

			#endregion
		}

		/// <summary>
		/// Each method creates one scope of a fixed scope type, sets its title, list text and the
		/// criteria for picking base objects, then appends it to the configuration through the
		/// private Add.
		/// </summary>
		private static class AddScope
		{
			#region Location()

			public static void Location(IAdmReportConfiguration config)
			{
				// Uses the standard location title; the overload below lets callers supply their
				// own.
				Location(config, ReportStrings.BuiltinReportAdLocationTitle);
			}

			public static void Location(IAdmReportConfiguration config, string title)
			{
				// The base-object picker is limited to domains and organizational units.
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);

				scope.Title = title;
				scope.ListItemText = ReportStrings.BuiltinReportAdLocationListText;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria()
					.AddType("domainDns")
					.AddType("organizationalUnit")
				);

				Add(config, scope);
			}

			#endregion

			#region Domain

			/// <summary>
			/// Creates the same LOCATION scope type as Location, but only domains can be picked and
			/// the list text differs.
			/// </summary>
			public static void Domain(IAdmReportConfiguration config)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);

				scope.Title = ReportStrings.BuiltinReportAdLocationTitle;
				scope.ListItemText = ReportStrings.BuiltinReportDomainLocationListText;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria()
					.AddType("domainDns")
				);

				Add(config, scope);
			}

			#endregion

			#region Subordinates()

			/// <summary>
			/// The user may switch between direct and indirect subordinates through the checkbox
			/// labelled indirectCheckboxText; several users can be picked as base objects.
			/// </summary>
			public static void Subordinates(
				IAdmReportConfiguration config,
				string title,
				string indirectCheckboxText)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SUBORDINATES);

				scope.Title = title;
				scope.ListItemText = ReportStrings.BuiltinReportSubordinatesListText;
				scope.IncludeOptions.AllowChangeScope = true;
				// Defaults to the whole subtree, unlike GroupMembers, which defaults to one level.
				scope.IncludeOptions.Scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				scope.IncludeOptions.ScopeTitle = indirectCheckboxText;
				scope.AllowSelectingBaseObject = true;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria().AddType("user"));
				scope.ParametersForBaseObjectSelection.AllowMultipleSelection = true;

				var p1 = scope.CreateBaseObject();
				p1.ObjectReference = new AdmObjectReference();
				p1.ObjectReference.Template = "%distinguishedName%";
				// String.Format puts the literal "%name%" into the resource template's {0} slot,
				// so the placeholder stays in the display text rather than being resolved here.
				p1.DisplayText =
					String.Format(CultureInfo.CurrentCulture,
						ReportStrings.PredefinedObjectDisplayTextMeTemplate, "%name%");

				var p2 = scope.CreateBaseObject();
				p2.ObjectReference = new AdmObjectReference();
				// The second predefined base object carries the "%manager%" template, with its
				// display text built from the MyManagerTemplate resource and
				// "%adm-ManagerFullName%".
				p2.ObjectReference.Template = "%manager%";
				p2.DisplayText =
					String.Format(CultureInfo.CurrentCulture,
						ReportStrings.PredefinedObjectDisplayTextMyManagerTemplate, "%adm-ManagerFullName%");

				// The same two predefined base objects are also built by ManagedObjects and
				// SpecificUsers; a change to one copy must be repeated in the others.
				scope.PredefinedBaseObjects = new IAdmReportPredefinedObject[] { p1, p2 };

				Add(config, scope);
			}

			#endregion

			#region ManagedObjects()

			/// <summary>
			/// Managed-objects scope whose base objects may be several users or groups, offering
			/// the same two predefined choices as Subordinates.
			/// </summary>
			public static void ManagedObjects(IAdmReportConfiguration config, string title)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_MANAGEDOBJECTS);

				scope.Title = title;
				scope.ListItemText = ReportStrings.BuiltinReportManagedObjectsListText;
				scope.AllowSelectingBaseObject = true;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria()
					.AddType("user")
					.AddType("group")
				);
				scope.ParametersForBaseObjectSelection.AllowMultipleSelection = true;

				var p1 = scope.CreateBaseObject();
				p1.ObjectReference = new AdmObjectReference();
				p1.ObjectReference.Template = "%distinguishedName%";
				p1.DisplayText =
					String.Format(CultureInfo.CurrentCulture,
						ReportStrings.PredefinedObjectDisplayTextMeTemplate, "%name%");

				var p2 = scope.CreateBaseObject();
				p2.ObjectReference = new AdmObjectReference();
				p2.ObjectReference.Template = "%manager%";
				p2.DisplayText =
					String.Format(CultureInfo.CurrentCulture,
						ReportStrings.PredefinedObjectDisplayTextMyManagerTemplate, "%adm-ManagerFullName%");

				scope.PredefinedBaseObjects = new IAdmReportPredefinedObject[] { p1, p2 };

				Add(config, scope);
			}

			#endregion

			#region MyManagedObjects()

			/// <summary>
			/// Same MANAGEDOBJECTS scope type as ManagedObjects, but the base object cannot be
			/// picked; it is fixed to the "%adm-InitiatorDN%" template through SpecificBaseObject.
			/// </summary>
			public static void MyManagedObjects(
				IAdmReportConfiguration config,
				string title)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_MANAGEDOBJECTS);

				scope.Title = title;
				scope.ListItemText = ReportStrings.BuiltinReportManagedObjectsListText;
				scope.AllowSelectingBaseObject = false;
				// UseSpecificBaseObject must be set alongside SpecificBaseObject, since selection
				// is turned off just above.
				scope.UseSpecificBaseObject = true;
				var p = new AdmObjectReference();
				p.Template = "%adm-InitiatorDN%";
				scope.SpecificBaseObject = p;

				Add(config, scope);
			}

			#endregion

			#region GroupMembers()

			/// <summary>
			/// Group-members scope over one or more chosen groups; the checkbox labelled
			/// indirectMembersCheckText lets the user change the depth.
			/// </summary>
			public static void GroupMembers(
				IAdmReportConfiguration config,
				string title,
				string indirectMembersCheckText)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_GROUPMEMBERS);

				scope.Title = title;
				scope.ListItemText = ReportStrings.BuiltinReportGroupMembersListText;
				scope.IncludeOptions.AllowChangeScope = true;
				// Defaults to one level, the group's direct members, while AllowChangeScope keeps
				// the wider scope available.
				scope.IncludeOptions.Scope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
				scope.IncludeOptions.ScopeTitle = indirectMembersCheckText;
				scope.AllowSelectingBaseObject = true;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria().AddType("group"));
				scope.ParametersForBaseObjectSelection.AllowMultipleSelection = true;

				Add(config, scope);
			}

			#endregion

			#region BusinessUnitMembers()

			/// <summary>
			/// Scope over the members of one or more chosen objects of the adm-BusinessUnit class;
			/// it offers no predefined choices.
			/// </summary>
			public static void BusinessUnitMembers(
				IAdmReportConfiguration config,
				string title)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS);

				scope.Title = title;
				scope.ListItemText = ReportStrings.BuiltinReportBusinessUnitListText;
				scope.AllowSelectingBaseObject = true;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria()
					.AddType("adm-BusinessUnit")
				);
				scope.ParametersForBaseObjectSelection.AllowMultipleSelection = true;

				Add(config, scope);
			}

			#endregion

			#region SpecificUsers()

			/// <summary>
			/// Shares the SPECIFICOBJECTS scope type with SpecificObjects; this one limits the
			/// picker to users and adds the two predefined choices, while the caller supplies both
			/// title and list text.
			/// </summary>
			public static void SpecificUsers(IAdmReportConfiguration config, string title, string listItemText)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SPECIFICOBJECTS);

				scope.Title = title;
				scope.ListItemText = listItemText;
				scope.AllowSelectingBaseObject = true;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria()
					.AddType("user")
				);
				scope.ParametersForBaseObjectSelection.AllowMultipleSelection = true;

				var p1 = scope.CreateBaseObject();
				p1.ObjectReference = new AdmObjectReference();
				p1.ObjectReference.Template = "%distinguishedName%";
				p1.DisplayText =
					String.Format(CultureInfo.CurrentCulture,
						ReportStrings.PredefinedObjectDisplayTextMeTemplate, "%name%");

				var p2 = scope.CreateBaseObject();
				p2.ObjectReference = new AdmObjectReference();
				p2.ObjectReference.Template = "%manager%";
				p2.DisplayText =
					String.Format(CultureInfo.CurrentCulture,
						ReportStrings.PredefinedObjectDisplayTextMyManagerTemplate, "%adm-ManagerFullName%");

				scope.PredefinedBaseObjects = new IAdmReportPredefinedObject[] { p1, p2 };

				Add(config, scope);
			}

			#endregion

			#region SpecificObjects()

			/// <summary>
			/// Same scope type as SpecificUsers, but the picker accepts five object classes and
			/// offers no predefined choices.
			/// </summary>
			public static void SpecificObjects(IAdmReportConfiguration config, string title, string listItemText)
			{
				var scope = config.CreateScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SPECIFICOBJECTS);

				scope.Title = title;
				scope.ListItemText = listItemText;
				scope.AllowSelectingBaseObject = true;
				scope.ParametersForBaseObjectSelection.SetCriteria(new Criteria()
					.AddType("user")
					.AddType("computer")
					.AddType("group")
					.AddType("contact")
					.AddType("organizationalUnit")
				);
				scope.ParametersForBaseObjectSelection.AllowMultipleSelection = true;

				Add(config, scope);
			}

			#endregion

			#region Add()

			/// <summary>
			/// Uses the same append-by-copy steps as the parameter Add: null or empty yields a
			/// one-element array, otherwise a new array with s last.
			/// </summary>
			private static void Add(IAdmReportConfiguration config, IAdmReportScope s)
			{
				IAdmReportScope[] arr = config.Scopes;
				if (arr == null || arr.Length == 0)
				{
					config.Scopes = new IAdmReportScope[] { s };
					return;
				}

				List<IAdmReportScope> lst = new List<IAdmReportScope>(arr.Length + 1);
				lst.AddRange(arr);
				lst.Add(s);
				config.Scopes = lst.ToArray();
			}

			#endregion
		}

		/// <summary>
		/// Every method builds a new object on each call, so callers can nest or change the result
		/// without affecting other criteria.
		/// </summary>
		private static class CriteriaBuilder
		{
			#region UsersNoSharedMailboxes()

			/// <summary>
			/// Criteria keyed by the "user" type with one condition that excludes the "shared"
			/// mailbox type.
			/// </summary>
			public static Criteria UsersNoSharedMailboxes()
			{
				return new Criteria(new Dictionary<string, CompoundCriteriaItem>
				{
					{ "user", new CompoundCriteriaItem
						{
							Items = { MailboxTypeIsNotShared() }
						}
					}
				});
			}

			#endregion

			#region MailboxTypeIsNotShared()

			public static SimpleCriteriaItem MailboxTypeIsNotShared()
			{
				return new SimpleCriteriaItem
				{
					Property = "adm-SearchAttrMailboxType",
					Operator = "ne",
					Values = { "shared" }
				};
			}

			#endregion

			#region NotCriticalSystemObject()

			/// <summary>
			/// Keeps objects whose isCriticalSystemObject is not equal to true.
			/// </summary>
			public static SimpleCriteriaItem NotCriticalSystemObject()
			{
				return new SimpleCriteriaItem
				{
					Property = "isCriticalSystemObject",
					Operator = "ne",
					Values = { true }
				};
			}

			#endregion

			#region UserMailboxesAndMailEnabledUsers()

			/// <summary>
			/// OR of two branches: mail-enabled users, or users whose mailbox type is "any" and not
			/// "shared". A user with a shared mailbox therefore matches only through the first
			/// branch, if it is mail-enabled.
			/// </summary>
			public static CompoundCriteriaItem UserMailboxesAndMailEnabledUsers()
			{
				return new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.Or,
					Items =
					{
						// all mail-enabled users
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrMailEnabled",
							Operator = "eq",
							Values = { true }
						},
						// regular user mailboxes
						new CompoundCriteriaItem
						{
							LogicalOperator = LogicalOperator.And,
							Items =
							{
								new SimpleCriteriaItem
								{
									Property = "adm-SearchAttrMailboxType",
									Operator = "eq",
									Values = { "any" }
								},
								new SimpleCriteriaItem
								{
									Property = "adm-SearchAttrMailboxType",
									Operator = "ne",
									Values = { "shared" }
								}
							}
						}
					}
				};
			}

			#endregion

			#region MailEnabled()

			/// <summary>
			/// A single-item compound, so the logical operator, left at its default, does not
			/// change the result.
			/// </summary>
			public static CompoundCriteriaItem MailEnabled()
			{
				return new CompoundCriteriaItem
				{
					Items =
					{
						// all mail-enabled users
						new SimpleCriteriaItem
						{
							Property = "adm-SearchAttrMailEnabled",
							Operator = "eq",
							Values = { true }
						}
					}
				};
			}

			#endregion

			#region Mailboxes()

			/// <summary>
			/// Adds one entry per flag set in types. onlyLocal adds a "local" condition to room,
			/// equipment and user entries but not to linked or public-folder ones. Example:
			/// User|Room with onlyLocal gives adm-RoomMailbox with "local", and user with "local"
			/// AND not "shared". With no flags set the criteria are empty.
			/// </summary>
			public static Criteria Mailboxes(MailboxTypes types, bool onlyLocal = false)
			{
				Criteria c = new Criteria();

				if ((types & MailboxTypes.Linked) != 0)
				{
					c.AddType("adm-LinkedMailbox");
				}

				if ((types & MailboxTypes.Room) != 0)
				{
					c.AddType("adm-RoomMailbox", onlyLocal ? MailboxTypeIsLocal() : null);
				}

				if ((types & MailboxTypes.Equipment) != 0)
				{
					c.AddType("adm-EquipmentMailbox", onlyLocal ? MailboxTypeIsLocal() : null);
				}

				if ((types & MailboxTypes.Folder) != 0)
				{
					c.AddType("adm-PublicFolderMailbox");
				}

				bool isUserNeeded = (types & MailboxTypes.User) != 0;
				bool isSharedNeeded = (types & MailboxTypes.Shared) != 0;
				// User and Shared are combined into one "user" entry, since a type is added once
				// here: both flags need only the any/local test, while a single flag needs the
				// extra shared test.
				if (isUserNeeded && isSharedNeeded)
				{
					c.AddType("user", new CompoundCriteriaItem
					{
						Items = { onlyLocal ? MailboxTypeIsLocal() : MailboxTypeIsAny() }
					});
				}
				else if (isUserNeeded)
				{
					c.AddType("user", new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
						{
							onlyLocal ? MailboxTypeIsLocal() : MailboxTypeIsAny(),
							new SimpleCriteriaItem
							{
								Property = "adm-SearchAttrMailboxType",
								Operator = "ne",
								Values = { "shared" }
							}
						}
					});
				}
				else if (isSharedNeeded)
				{
					// With only Shared, the mailbox type must equal "shared", or "local shared"
					// when onlyLocal is set.
					c.AddType("user", new CompoundCriteriaItem
					{
						Items =
						{
							new SimpleCriteriaItem
							{
								Property = "adm-SearchAttrMailboxType",
								Operator = "eq",
								Values = { onlyLocal ? "local shared" : "shared" }
							}
						}
					});
				}

				return c;
			}

			#endregion

			#region RemoteMailboxes()

			/// <summary>
			/// The single condition sits under the "*" key instead of a particular type name, with
			/// the mailbox type equal to "remote".
			/// </summary>
			public static Criteria RemoteMailboxes()
			{
				return new Criteria(new Dictionary<string, CompoundCriteriaItem>
				{
					{ "*", new CompoundCriteriaItem
						{
							Items =
							{
								new SimpleCriteriaItem
								{
									Property = "adm-SearchAttrMailboxType",
									Operator = "eq",
									Values = { "remote" }
								}
							}
						}
					}
				});
			}

			#endregion

			#region ExchangeRecipientTypeDetails()

			/// <summary>
			/// Matches objects of objectType whose msExchRecipientTypeDetails equals value; value
			/// is passed unchanged and stored as a long.
			/// </summary>
			public static Criteria ExchangeRecipientTypeDetails(string objectType, long value)
			{
				return new Criteria(new Dictionary<string, CompoundCriteriaItem>
				{
					{ objectType, new CompoundCriteriaItem
						{
							Items =
							{
								new SimpleCriteriaItem
								{
									Property = "msExchRecipientTypeDetails",
									Operator = "eq",
									Values = { value }
								}
							}
						}
					}
				});
			}

			#endregion

			#region MailboxTypeIsLocal()

			/// <summary>
			/// Private helper for Mailboxes; each call returns a new item, so no item is shared
			/// between two compound criteria.
			/// </summary>
			private static SimpleCriteriaItem MailboxTypeIsLocal()
			{
				return new SimpleCriteriaItem
				{
					Property = "adm-SearchAttrMailboxType",
					Operator = "eq",
					Values = { "local" }
				};
			}
			#endregion

			#region MailboxTypeIsAny()

			/// <summary>
			/// The "any" counterpart of MailboxTypeIsLocal, used by Mailboxes when onlyLocal is
			/// false.
			/// </summary>
			private static SimpleCriteriaItem MailboxTypeIsAny()
			{
				return new SimpleCriteriaItem
				{
					Property = "adm-SearchAttrMailboxType",
					Operator = "eq",
					Values = { "any" }
				};
			}

			#endregion
		}

		private static partial class Columns
		{
			#region RequestInitiator()

			/// <summary>
			/// Creates a script-driven column of AD-object type and returns it to the caller;
			/// nothing here puts it in a column list. The script reads the request's Requestor and
			/// sets Value to its DN; any error inside the try is caught, leaving Value unset.
			/// </summary>
			public static IAdmReportCustomColumn RequestInitiator(IAdmReportConfiguration config)
			{
				var col = config.Columns.CreateCustomColumn();
				col.ValueGenerationType = ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM
					.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT;
				col.DisplayName = ReportStrings.ColumnInitiator;
				col.Type = ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT;
				col.Script = @"$request = $Context.GetDirectoryObject()
try
{
    $initiator = $request.Requestor
    $Context.Value = $initiator.ObjectInfo.Path.DN
}
catch
{
    # empty value
}";
				return col;
			}

			#endregion

			#region RequestProcessedBy()

			/// <summary>
			/// Same pattern as RequestInitiator, but the script reads the request's ProcessedBy, so
			/// a request with no processor yields an empty cell rather than a failed report.
			/// </summary>
			public static IAdmReportCustomColumn RequestProcessedBy(IAdmReportConfiguration config)
			{
				var col = config.Columns.CreateCustomColumn();
				col.ValueGenerationType = ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM
					.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT;
				col.DisplayName = ReportStrings.ColumnProcessedBy;
				col.Type = ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT;
				col.Script = @"$request = $Context.GetDirectoryObject()
try
{
    $processedBy = $request.ProcessedBy
    $Context.Value = $processedBy.ObjectInfo.Path.DN
}
catch
{
    # empty value
}";
				return col;
			}

			#endregion
		}
	}
}

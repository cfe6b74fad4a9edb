/*
 * Turns a business unit's membership rules into one display string per rule, for use in action
 * display data. BuildMembershipRuleDescriptions walks the rule collection and labels each line
 * with an enclosed Include or Exclude text, plus a Disabled marker where needed. It then
 * dispatches on the rule type to a builder for specific objects, groups, containers, queries or
 * the group owner. The object-based builders share one pattern: a DN template wins over the bound
 * object, and an exception while resolving a name yields the Not Available text instead of failing
 * the description. Container and query rules fill the same template with a type or criteria label,
 * a start point and a scope.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DisplayData;

using AdsiStrings = Daldalio.Adaxes.Adsi.Resources.Strings;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;
using Strings = Daldalio.Adaxes.Resources.Strings;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal static class MembershipRulesDescriptionBuilder
{
    internal static List<string> BuildMembershipRuleDescriptions(
        IAdmBusinessUnitMembershipRules rules, BuildDisplayDataContext context)
    {
        var resultList = new List<string>();

        // Runs from the last index down to zero, so the returned list holds the rules in reverse
        // of their collection order; an empty collection returns an empty list.
        for (var i = rules.Count - 1; i >= 0; --i)
        {
            var rule = rules.GetObject(i);
            var action = rule.Exclude ? Strings.Exclude : Strings.Include;
            // A space keeps single-line output on one line; otherwise a tab separates the label
            // from the rule text, giving the Include or Exclude text, a tab, then the rule text.
            var separator = context.SingleLineFormat ? " " : "\t";
            var template = "{0}" + separator + "{1}";
            // For a rule type none of the builders handle, the inner description is null, which
            // string.Format renders as an empty string, leaving only the label and separator.
            var description = string.Format(null, template,
                context.Formatter.EnclosePropertyName(action),
                BuildMembershipRuleDescription(rule, context));

            if (rule.Disabled)
            {
                // The marker wraps the finished line, so a disabled exclude rule reads "[Disabled
                // text] Exclude text, separator, rule text"; disabled rules are still listed.
                description = string.Format(null, "[{0}] {1}", 
                    Strings.Disabled, description);
            }

            resultList.Add(description);
        }

        return resultList;
    }

    /// <summary>
    /// Picks the builder by rule.Type and casts the rule to the matching interface; an owner rule
    /// needs no lookup and becomes just the enclosed Group Owner text, and any other type returns
    /// null.
    /// </summary>
    private static string BuildMembershipRuleDescription(IAdmBusinessUnitMembershipRule rule,
        BuildDisplayDataContext context)
    {
        switch (rule.Type)
        {
            case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC:
                return BuildSpecificMembershipRuleDescription(
                    (IAdmBusinessUnitSpecificObjectRule)rule, context);
            case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP:
                return BuildGroupMembershipRuleDescription(
                    (IAdmBusinessUnitGroupRule)rule, context);
            case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER:
                return BuildContainerMembershipRuleDescription(
                    (IAdmBusinessUnitContainerRule)rule, context);
            case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY:
                return BuildQueryMembershipRuleDescription(
                    (IAdmBusinessUnitQueryRule)rule, context);
            case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER:
                return context.Formatter.EnclosePropertyValue(Strings.GroupOwner);
        }

        return null;
    }

    private static string BuildSpecificMembershipRuleDescription(
        IAdmBusinessUnitSpecificObjectRule specificRule, BuildDisplayDataContext context)
    {
        // The name is wrapped later by EnclosePropertyValue, so enclosing symbols and the
        // formatted message XML option are cleared here to request a plain name.
        var objectNameFormat = context.Formatter.GetObjectNameFormattingOptions(false);

        if ((objectNameFormat & ObjectNameFormattingOptions.SurroundWithEnclosingSymbols) != 0)
        {
            objectNameFormat &= ~(ObjectNameFormattingOptions.SurroundWithEnclosingSymbols);
        }

        if ((objectNameFormat & ObjectNameFormattingOptions.FormattedMessageXml) != 0)
        {
            objectNameFormat &= ~(ObjectNameFormattingOptions.FormattedMessageXml);
        }

        string objectName;

        try
        {
            // A non-empty DN template is shown as is and the bound object is not read; otherwise
            // the object is cast to IADs and named with the adjusted options. Any exception on
            // either path yields the Not Available text.
            objectName = !string.IsNullOrEmpty(specificRule.ObjectDnTemplate)
                             ? specificRule.ObjectDnTemplate
                             : ObjectNameHelper.GetObjectName(
                                 (IADs)(IAdmObject)specificRule.Object, objectNameFormat);
        }
        catch (Exception)
        {
            objectName = Strings.NotAvailable;
        }

        return context.Formatter.EnclosePropertyValue(objectName);
    }

    private static string BuildGroupMembershipRuleDescription(
        IAdmBusinessUnitGroupRule groupRule, BuildDisplayDataContext context)
    {
        var objectNameFormat = context.Formatter.GetObjectNameFormattingOptions(false);

        if ((objectNameFormat & ObjectNameFormattingOptions.SurroundWithEnclosingSymbols) != 0)
        {
            objectNameFormat &= ~(ObjectNameFormattingOptions.SurroundWithEnclosingSymbols);
        }

        if ((objectNameFormat & ObjectNameFormattingOptions.FormattedMessageXml) != 0)
        {
            objectNameFormat &= ~(ObjectNameFormattingOptions.FormattedMessageXml);
        }

        string resultObjName;

        try
        {
            resultObjName = !string.IsNullOrEmpty(groupRule.GroupDnTemplate)
                                ? groupRule.GroupDnTemplate
                                : ObjectNameHelper.GetObjectName((IADs)(IAdmObject)groupRule.Group,
                                    objectNameFormat);
        }
        catch (Exception)
        {
            resultObjName = Strings.NotAvailable;
        }

        // The result is the enclosed group name followed by a bracketed scope, for example
        // "<group> [Direct Members text]" when only direct members count, otherwise the All
        // Members text in brackets.
        var membershipScope = groupRule.IncludeDirectMembersOnly
                                  ? Strings.DirectMembers
                                  : Strings.AllMembers;

        return string.Format(null, "{0} [{1}]",
            context.Formatter.EnclosePropertyValue(resultObjName),
            membershipScope);
    }

    private static string BuildContainerMembershipRuleDescription(
        IAdmBusinessUnitContainerRule containerRule, BuildDisplayDataContext context)
    {
        string resultObjName;

        // Here the formatting options are fetched only when no DN template is set, and inside the
        // try, so an exception from the formatter also becomes Not Available.
        try
        {
            if (!string.IsNullOrEmpty(containerRule.ContainerDnTemplate))
            {
                resultObjName = containerRule.ContainerDnTemplate;
            }
            else
            {
                var objectNameFormat = context.Formatter.GetObjectNameFormattingOptions(false);

                if ((objectNameFormat & ObjectNameFormattingOptions.SurroundWithEnclosingSymbols) != 0)
                {
                    objectNameFormat &= ~(ObjectNameFormattingOptions.SurroundWithEnclosingSymbols);
                }

                if ((objectNameFormat & ObjectNameFormattingOptions.FormattedMessageXml) != 0)
                {
                    objectNameFormat &= ~(ObjectNameFormattingOptions.FormattedMessageXml);
                }

                resultObjName = ObjectNameHelper.GetObjectName(
                    (IADs)(IAdmObject)containerRule.Container, objectNameFormat);
            }
        }
        catch (Exception)
        {
            resultObjName = Strings.NotAvailable;
        }

        var objectTypes = containerRule.ObjectTypes;

        string objectTypesLabel;

        // A null or empty type list means the rule covers every object type and shows the All
        // Objects text; otherwise the types are listed by display name.
        if (objectTypes.IsNullOrEmpty())
        {
            objectTypesLabel = ActionNameTemplates.AllObjects;
        }
        else
        {
            objectTypesLabel = GetObjectTypesDescription(objectTypes);
        }

        var membershipScope = GetScope(containerRule.Scope);

        // The template receives three arguments in order: the object-type label, the enclosed
        // container name and the scope text.
        return string.Format(null,
            ActionNameTemplates.ContainerChildrenMembershipDescriptionTemplate, objectTypesLabel,
            context.Formatter.EnclosePropertyValue(resultObjName), membershipScope);
    }

    private static string BuildQueryMembershipRuleDescription(
        IAdmBusinessUnitQueryRule queryRule, BuildDisplayDataContext context)
    {
        var criteriaFormatter = new CriteriaFormatter();
        criteriaFormatter.Init(ServiceContext.Instance);
        var rootCriteria = (Directory.Criteria.Criteria)queryRule.GetCriteria();

        // Both criteria options are always passed; the XML option is added only when the context
        // asks for XML output.
        var criteriaFormattingOptions = CriteriaFormattingOptions.ApplyConversionExpressionsForDlgSign |
                                        CriteriaFormattingOptions.IsDlgSignPositive;

        if (context.IsXmlFormat)
        {
            criteriaFormattingOptions |= CriteriaFormattingOptions.XmlFormat;
        }

        var queryDescription = criteriaFormatter.GetDescription(rootCriteria,
            criteriaFormattingOptions, null);

        if (string.IsNullOrEmpty(queryDescription))
        {
            queryDescription = ActionNameTemplates.AllObjects;
        }

        // Without a base path or DN template the rule shows only the criteria text, with no start
        // point and no scope.
        if (string.IsNullOrEmpty(queryRule.BaseObjectPath) && string.IsNullOrEmpty(queryRule.BaseObjectDnTemplate))
        {
            return queryDescription;
        }

        string queryStartPoint;

        try
        {
            // The DN template takes priority; otherwise the base path is wrapped in AdsPath and
            // named, and any failure gives Not Available.
            if (!string.IsNullOrEmpty(queryRule.BaseObjectDnTemplate))
            {
                queryStartPoint = queryRule.BaseObjectDnTemplate;
            }
            else
            {
                var objectNameFormat = context.Formatter.GetObjectNameFormattingOptions(false);

                if ((objectNameFormat & ObjectNameFormattingOptions.SurroundWithEnclosingSymbols) != 0)
                {
                    objectNameFormat &= ~(ObjectNameFormattingOptions.SurroundWithEnclosingSymbols);
                }

                if ((objectNameFormat & ObjectNameFormattingOptions.FormattedMessageXml) != 0)
                {
                    objectNameFormat &= ~(ObjectNameFormattingOptions.FormattedMessageXml);
                }

                queryStartPoint = ObjectNameHelper.GetObjectName(new AdsPath(queryRule.BaseObjectPath),
                    objectNameFormat);
            }
        }
        catch (Exception)
        {
            queryStartPoint = Strings.NotAvailable;
        }

        var queryScope = GetScope(queryRule.Scope);

        return string.Format(null,
            ActionNameTemplates.ContainerChildrenMembershipDescriptionTemplate, queryDescription,
            context.Formatter.EnclosePropertyValue(queryStartPoint), queryScope);
    }

    /// <summary>
    /// Only one-level and subtree scopes have texts; any other value throws NotSupportedException,
    /// and both callers call this outside their try blocks, so the exception escapes the whole
    /// description build.
    /// </summary>
    private static string GetScope(ADS_SCOPEENUM scope)
    {
        switch (scope)
        {
            case ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL:
                return AdsiStrings.OneLevelScope;
            case ADS_SCOPEENUM.ADS_SCOPE_SUBTREE:
                return AdsiStrings.SubtreeLevelScope;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Joins names with ", " and puts the And text between the last two. For ["user", "group",
    /// "computer"] the loop appends the Users text, ", ", the Groups text, the And text between
    /// spaces, then the Computers text; one type gives just its name and an empty array gives "".
    /// </summary>
    private static string GetObjectTypesDescription(string[] objectTypes)
    {
        var sb = new StringBuilder();

        for (var i = 0; i < objectTypes.Length; ++i)
        {
            var objectType = objectTypes[i];

            if (i != 0)
            {
                if (i != objectTypes.Length - 1)
                {
                    sb.Append(", ");
                }
                else
                {
                    sb.Append(' ').Append(Strings.And).Append(' ');
                }
            }

            var objectTypeDisplayName = GetObjectTypeDisplayName(objectType);

            sb.Append(objectTypeDisplayName);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Known class names match case-insensitively to fixed plural texts; any other name is looked
    /// up in the directory schema, falling back to the raw name when the schema has no such class
    /// or the class has no display name.
    /// </summary>
    private static string GetObjectTypeDisplayName(string objectType)
    {
        var stringComparer = StringComparer.OrdinalIgnoreCase;

        if (stringComparer.Equals(objectType, "user"))
        {
            return ActionNameTemplates.Users;
        }

        if (stringComparer.Equals(objectType, "contact"))
        {
            return ActionNameTemplates.Contacts;
        }

        if (stringComparer.Equals(objectType, "group"))
        {
            return ActionNameTemplates.Groups;
        }

        if (stringComparer.Equals(objectType, "computer"))
        {
            return ActionNameTemplates.Computers;
        }

        if (stringComparer.Equals(objectType, "adm-LinkedMailbox"))
        {
            return ActionNameTemplates.LinkedMailboxes;
        }

        if (stringComparer.Equals(objectType, "adm-RoomMailbox"))
        {
            return ActionNameTemplates.RoomMailboxes;
        }

        if (stringComparer.Equals(objectType, "adm-EquipmentMailbox"))
        {
            return ActionNameTemplates.EquipmentMailboxes;
        }

        if (stringComparer.Equals(objectType, "msDS-ManagedServiceAccount"))
        {
            return ActionNameTemplates.ManagedServiceAccounts;
        }

        if (stringComparer.Equals(objectType, "msDS-GroupManagedServiceAccount"))
        {
            return ActionNameTemplates.GroupManagedServiceAccounts;
        }

        if (stringComparer.Equals(objectType, "msDS-DelegatedManagedServiceAccount"))
        {
            return ActionNameTemplates.DelegatedManagedServiceAccounts;
        }

        return Directory.Schema.ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(objectType)?.DisplayName
            ?? objectType;
    }
}

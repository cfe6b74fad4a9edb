/*
 * Adds or removes one directory object as a member of a rule-based group, as a pipeline action.
 * The constructor fixes the operation (append or delete) and captures the member's DN.
 * ExecuteAction checks that the target is a group and, for an append, checks the member's object
 * class against a static allow-list. It then stages the change on the member attribute with PutEx
 * and passes only that attribute to SetInfoEx. Display data comes from wrapping the same member
 * change in a SetPropertiesAction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    internal class ModifyRuleBasedGroupMembershipAction : ActionBase
    {
        public ModifyRuleBasedGroupMembershipAction(ADS_PROPERTY_OPERATION_ENUM operationType, IAdmObject member, ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
            this.operationType = operationType;
            this.member = member;
            // The DN is turned into a string once here, then reused by both the write and the
            // display data.
            this.memberPath = ((object)member.ObjectInfo.DN).ToString();
        }

        /// <summary>
        /// Matching is case-insensitive. For example, "Remove Group Members" returns true only when
        /// the operation is ADS_PROPERTY_DELETE, and "add group members" returns false for a
        /// delete.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            if (string.Compare("manage group members", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (string.Compare("manage rule-based group members", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (string.Compare("add group members", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return this.operationType == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;
            }
            return string.Compare("remove group members", typeArg, StringComparison.OrdinalIgnoreCase) == 0 && this.operationType == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;
        }

        /// <summary>
        /// Keep this in step with IsOperationOfType. An append yields three names: manage, manage
        /// rule-based and add. An operation value other than append or delete yields only the two
        /// manage names.
        /// </summary>
        protected override void BuildOperationTypes(IAdmTop? targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException(nameof(operationTypes));
            }
            operationTypes.Add("manage group members");
            operationTypes.Add("manage rule-based group members");
            if (this.operationType == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
            {
                operationTypes.Add("add group members");
            }
            if (this.operationType == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
            {
                operationTypes.Add("remove group members");
            }
        }

        protected override object? ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, nameof(targetObject));
            this.CheckTargetObject(targetObject, true);
            if (!(targetObject is IAdmGroup))
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmGroup)));
            }
            // Only additions are checked against the allow-list; a removal goes straight to
            // ModifyMembers.
            if (this.operationType == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
            {
                ModifyRuleBasedGroupMembershipAction.EnsureTypeIsPermitted(this.member);
            }
            this.ModifyMembers(targetObject);
            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));
            // A single-valued DN entry for member is built with the same operation and value that
            // ModifyMembers writes, so the displayed change matches the executed one.
            AdsPropertyEntry newValue = new AdsPropertyEntry("member", ADSTYPEENUM.ADSTYPE_DN_STRING, this.operationType, new object[] { this.memberPath });
            SetPropertiesAction setPropertiesAction = new SetPropertiesAction(this.ClientContext, this.Pipelined);
            ((IADsPropertyList)setPropertiesAction.PropertyList).PutPropertyItem(newValue);
            SetPropertiesActionFormatter.AddRemoveMember.BuildDisplayData(setPropertiesAction, context);
        }

        private void ModifyMembers(IAdmTop targetObject)
        {
            ((IADs)targetObject).PutEx(this.operationType, "member", new string[] { this.memberPath });
            targetObject.SetInfoEx(new string[] { "member" });
        }

        private static void EnsureTypeIsPermitted(IAdmObject member)
        {
            // The member's object class name is the value looked up in the allow-list.
            string @class = ((IADs)member).Class;
            if (!ModifyRuleBasedGroupMembershipAction.permittedTypes.Contains(@class))
            {
                // The error shows the schema display name of the class rather than its raw name.
                string objectClassDisplayName = ObjectClassNameHelper.GetObjectClassDisplayName(@class, ServiceDirectorySchemaProvider.Schema, false);
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorObjectCanNotBeMemberOfRuleBasedGroupTemplate, objectClassDisplayName));
            }
        }

        static ModifyRuleBasedGroupMembershipAction()
        {
            // These classes, together with the service account types added next, make up the
            // allow-list. The set uses a case-insensitive comparer, so a class reported as "User"
            // also passes.
            List<string> list = new List<string> { "user", "inetOrgPerson", "group", "computer", "contact", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" };
            list.AddRange(ObjectClassNames.ServiceAccountTypes);
            ModifyRuleBasedGroupMembershipAction.permittedTypes = new HashSet<string>(list, StringComparer.OrdinalIgnoreCase);
        }

        private readonly ADS_PROPERTY_OPERATION_ENUM operationType;

        private readonly IAdmObject member;

        private readonly string memberPath;

        private static readonly HashSet<string> permittedTypes;

        /// <summary>
        /// The type name and version below identify this action in its XML form.
        /// </summary>
        protected override System.Xml.XmlQualifiedName XsdTypeQualifiedName => new System.Xml.XmlQualifiedName("ModifyRuleBasedGroupMembershipAction", XmlSerializationHelper.AdaxesNamespace);

        protected override string CurrentVersion => "1.0";
    }
}

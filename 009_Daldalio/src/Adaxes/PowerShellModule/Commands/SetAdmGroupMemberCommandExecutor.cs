/*
 * Adds members to a group or removes them, depending on the operation fixed at construction.
 * BeginProcessing resolves each Members value once, before any group is processed, and keeps only
 * the SIDs. A member that can't be resolved or has no SID becomes a non-terminating error and is
 * skipped. AddModificationsToObject then places all collected SIDs into one Members modification
 * on each target group, with an Add or Delete control code.
 */
using System;
using System.Security.Principal;
using System.Collections.Generic;
using System.Management.Automation;
using System.Globalization;

using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;

namespace Daldalio.Adaxes.PowerShellModule.Commands 
{
    internal class SetAdmGroupMemberCommandExecutor : SetAdmObjectPropertiesBaseCommandExecutor<ISetAdmObjectPropertiesBaseCommand>
    {
        #region Fields
        /// <summary>
        /// Selects both the error message for SID-less members and the control code used for the
        /// change.
        /// </summary>
        private readonly ChangeGroupMembershipOperation operation;
        /// <summary>
        /// Filled once in BeginProcessing and reused unchanged for every processed group. It stays
        /// null when Members is null.
        /// </summary>
        private List<SecurityIdentifier> memberSids;
        #endregion Fields

        #region Lifetime
        public SetAdmGroupMemberCommandExecutor(ChangeGroupMembershipOperation operation, 
            ISetAdmObjectPropertiesBaseCommand command)
            :base(command)
        {
            this.operation = operation;
        }
        #endregion Lifetime

        #region Overrides
        public override void BeginProcessing()
        {
            SetAdmGroupMembersParameterSet parameterSet = (SetAdmGroupMembersParameterSet)Command.DynamicParameters;

            if (parameterSet.Members != null)
            {
                memberSids = new List<SecurityIdentifier>(parameterSet.Members.Length);
                foreach (object identity in parameterSet.Members)
                {
                    try
                    {
                        // Each value is resolved against the ADPrincipal descriptor with
                        // CanUseGlobalSearch set, independent of the group descriptor used for the
                        // target.
                        IdentityResolvingContext context = new IdentityResolvingContext(
                            this.Connection, identity,
                            ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal)));
                        context.CanUseGlobalSearch = true;

                        ADPrincipal member = (ADPrincipal)FetchADEntityByIdentity(context);
                        // The change below refers to members by SID, so a member without one is
                        // reported and skipped while the loop continues.
                        if (member.Sid == null)
                        {
                            // it's a CN object --> process error

                            string msg;
                            if (operation == ChangeGroupMembershipOperation.Add)
                            {
                                msg = string.Format(
                                    CultureInfo.CurrentCulture,
                                    Strings.ErrorMemberCanNotBeAddedNoSidTemplate, identity);
                            }
                            else
                            {
                                msg = string.Format(
                                    CultureInfo.CurrentCulture,
                                    Strings.ErrorMemberCanNotBeRemovedNoSidTemplate, identity);
                            }

                            ErrorRecord error = ErrorRecordBuilder.Build(
                                new CommandExecutingException(msg), 
                                GetType(),
                                BeginProcessOperationName, 
                                "MemberSidUnavailable");
                            Command.WriteError(error);
                            continue;
                        }
                        memberSids.Add(member.Sid);
                    }
                    catch (IdentityResolvingException ex)
                    {
                        // IdentityResolvingException could occur when converting member to Sid

                        ErrorRecord error = ErrorRecordBuilder.Build(ex, GetType(),
                            BeginProcessOperationName, "MemberIdentityNotResolved");
                        // Resolution failures don't stop the loop either. For example, Members a,
                        // b, c with b unresolvable yields two SIDs and one error record.
                        Command.WriteError(error);
                    }
                }
            }
        }

        protected override ADObjectTypeDescriptor ObjectTypeDescriptor
        {
            get { return (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADGroup)); }
        }

        protected override void AddModificationsToObject(ADObject targetADObject)
        {
            // With no resolved members nothing is applied, and the target null check is skipped
            // too.
            if (memberSids != null && memberSids.Count > 0)
            {
                if (targetADObject == null)
                {
                    throw new ArgumentNullException("targetADObject");
                }

                ADModificationControlCode controlCode;
                switch (operation)
                {
                    case ChangeGroupMembershipOperation.Add:
                        controlCode = ADModificationControlCode.Add;
                        break;

                    case ChangeGroupMembershipOperation.Remove:
                        controlCode = ADModificationControlCode.Delete;
                        break;

                    default:
                        // Any operation other than Add or Remove ends with
                        // InvalidOperationException.
                        throw new InvalidOperationException();
                }

                // One modification carries every SID. Three resolved members produce one Members
                // change holding three values.
                ADModification modification = new ADModification("Members", controlCode);
                foreach (SecurityIdentifier memberSid in memberSids)
                {
                    // Members are written as SID-based object paths, not as the identities the
                    // user typed.
                    modification.Values.Add(AdsiUtils.ConvertSidToObjectPath(memberSid));
                }

                targetADObject.Properties.SetProperty(modification);
            }
        }
        #endregion Overrides
    }
}

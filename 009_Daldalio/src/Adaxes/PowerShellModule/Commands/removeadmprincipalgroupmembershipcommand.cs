using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// <para type="synopsis">Removes an existing principal (user) from an existing group.</para>
    /// <para type="description">PowerShell command <c>Remove-AdmPrincipalGroupMembership</c> that uses Daldalio Lorverio PowerShell module API to manage directory through Daldalio Lorverio.</para>
    /// <para type="description"><c>Remove-AdmPrincipalGroupMembership</c> command <c>Identity</c> parameter should specify a principal (user) whose MemberOf set will be updated according to <c>MemberOf</c> parameter to be removed from a group.</para>
    /// <para type="description"><c>MemberOf</c> parameter should be an array of groups to be updated when removing specified principal (user) from a group.</para>
    /// <para type="description">Target PowerShell module this command belongs to is LorverioAPIWindowsPowerShell.</para>
    /// </summary>
    /// <example>
    ///   <code>PS>Remove-AdmPrincipalGroupMembership John.Smith -MemberOf NewEmployee</code>
    ///   <para>This PowerShell command removes a user John.Smith from group NewEmployee. User John.Smith is defined by <c>Identity</c> parameter (a name). Group NewEmployee is defined by <c>MemberOf</c> parameter (a name).</para>
    /// </example>
    /// <example>
    ///   <code>PS> Import-Csv userstoremovegroupmembership.csv | Remove-AdmPrincipalGroupMembership</code>
    ///   <para>This PowerShell command removes users that are defined as a dataset in a file named userstoremovegroupmembership.csv. Groups are defined as a parameter <c>MemberOf</c>. User and groups to be remove from are defined by a file named userstoremovegroupmembership.csv. This file may contain multiple rows, for example, Identity;MemberOf;LorverioAdmins ... John.Smith;NewEmployee;LorverioAdmins ... Jane.Doe;NewEmployee;LorverioAdmins.</para>
    /// </example>
    [Cmdlet(VerbsCommon.Remove, "AdmPrincipalGroupMembership", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveAdmPrincipalGroupMembershipCommand : OperationReasonCommandBase, ISetAdmPrincipalGroupMembershipCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            // Removal reuses the executor of the Set membership command; the Remove operation
            // value alone decides that groups are taken away rather than added.
            return new SetAdmPrincipalGroupMembershipCommandExecutor(ChangeGroupMembershipOperation.Remove, this);
        }

        /// <summary>
        /// Position 1 follows Identity at position 0, so "Remove-AdmPrincipalGroupMembership
        /// John.Smith NewEmployee" binds both values without naming them.
        /// </summary>
        [Parameter(ParameterSetName = "Identity", Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public object[] MemberOf
        {
            get { return GetParameter<object[]>("MemberOf", null); }
            set
            {
                SetParameter("MemberOf", value);
            }
        }

        [Parameter]
        [ValidateNotNull]
        public SwitchParameter PassThru
        {
            get { return GetParameter<SwitchParameter>("PassThru", new SwitchParameter(false)); }
            set
            {
                SetParameter("PassThru", value);
            }
        }

        /// <summary>
        /// An object array already implements IList&lt;object&gt;, so the bound array is returned
        /// as it is; it stays null only when the parameter was never bound.
        /// </summary>
        IList<object> ISetAdmPrincipalGroupMembershipCommand.MemberOf
        {
            get { return MemberOf; }
        }

        bool ISetAdmPrincipalGroupMembershipCommand.PassThru
        {
            get { return (bool) PassThru; }
        }

        /// <summary>
        /// ValueFromPipeline lets piped rows such as Import-Csv output supply the principal, and
        /// each piped record gets a separate run of record processing.
        /// </summary>
        [Parameter(ParameterSetName = "Identity", Position = 0, ValueFromPipeline = true, Mandatory = true)]
        [ValidateNotNull]
        public object Identity
        {
            get { return GetParameter<object>("Identity", null); }
            set
            {
                SetParameter("Identity", value);
            }
        }

        /// <summary>
        /// Partition belongs to the Identity parameter set, so it can only be combined with an
        /// Identity and limits where that identity is looked up.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        [ValidateNotNullOrEmpty]
        public string Partition
        {
            get { return GetParameter<string>("Partition", null); }
            set
            {
                SetParameter("Partition", value);
            }
        }

        object IIdentityCommand.Identity
        {
            get { return Identity; }
        }

        string IIdentityCommand.Partition
        {
            get { return Partition; }
        }
    }
}

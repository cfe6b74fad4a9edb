using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// <para type="synopsis">Deletes an existing Lorverio user account from Active Directory.</para>
    /// <para type="description">PowerShell command <c>Remove-AdmUser</c> that uses Daldalio Lorverio PowerShell module API to manage directory through Daldalio Lorverio.</para>
    /// <para type="description"><c>Remove-AdmUser</c> command <c>Identity</c> parameter should specify a user account that should be deleted from Active Directory.</para>
    /// <para type="description"><c>Partition</c> is a subtree where <c>Remove-AdmUser</c> command should search for a user account.</para>
    /// <para type="description">Target PowerShell module this command belongs to is LorverioAPIWindowsPowerShell.</para>
    /// </summary>
    /// <example>
    ///   <code>PS>Remove-AdmUser John.Smith</code>
    ///   <para>This PowerShell command deletes a user account with a sAMAccountName = "John.Smith" (HR\John.Smith, or odn:corp.example/HR/Promotion/John.Smith).</para>
    /// </example>
    /// <example>
    ///   <code>PS>Remove-AdmUser odn:corp.example/HR/Promotion/John.Smith</code>
    ///   <para>This PowerShell command deletes a user account with an ODN (object distinguished name) = "odn:corp.example/HR/Promotion/John.Smith".</para>
    /// </example>
    /// <example>
    ///   <code>PS>Remove-AdmUser "HR\John.Smith" -Partition "corp.example"</code>
    ///   <para>This PowerShell command deletes a user account with a sAMAccountName = "John.Smith" (HR\John.Smith) under a subtree defined as <c>-Partition "corp.example"</c>.</para>
    /// </example>
    /// <example>
    ///   <code>PS>get-admuser "odn:corp.example/HR/Promotions/John.Smith" | remove-admuser</code>
    ///   <para>This PowerShell command deletes the user originally defined as an <c>odn:corp.example/HR/Promotions/John.Smith</c> object distinguished name. John Smith user account was obtained from PowerShell command <c>get-admuser</c> and was passed to <c>remove-admuser</c> PowerShell command through a PowerShell pipe.</para>
    /// </example>
    /// <example>
    ///   <code>PS>Import-Csv usersToDelete.csv | remove-admuser</code>
    ///   <para>This PowerShell command deletes a user accounts defined as a set of user account objects in a file usersToDelete.csv. Each line of this file should look like an ODN (odn:corp.example/HR/Promotion/John.Smith) of each user that needs to be deleted.</para>
    /// </example>
    [Cmdlet(VerbsCommon.Remove, "AdmUser", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveAdmUserCommand: RemoveAdmObjectBaseCommand
    {
        /// <summary>
        /// The user type descriptor limits the shared remove executor to user objects, so an
        /// identity that resolves to some other object type is not handled as a user.
        /// </summary>
        protected override CommandExecutor CreateExecutor()
        {
            return new RemoveAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser)), this);
        }

        /// <summary>
        /// This override re-declares Partition only to attach its own parameter attributes; storage
        /// stays in the base class, and empty strings are rejected before they reach it.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        public override string Partition
        {
            get { return base.Partition; }
            set { base.Partition = value; }
        }
    }
}

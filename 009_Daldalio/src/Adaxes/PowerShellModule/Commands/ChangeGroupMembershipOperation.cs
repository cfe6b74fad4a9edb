/*
 * Lists the two ways a group membership can be changed.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands;

internal enum ChangeGroupMembershipOperation
{
    Add,
    Remove,
}

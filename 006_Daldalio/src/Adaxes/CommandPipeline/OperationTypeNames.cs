namespace Daldalio.Adaxes.CommandPipeline;

/// <summary>
/// Names of the operation types that actions report through BuildOperationTypes and
/// IsOperationOfType; each is the literal the actions themselves add.
/// </summary>
public static class OperationTypeNames
{
	public const string Create = "create";

	public const string SetProperties = "set properties";

	public const string EnableAccount = "enable account";

	public const string DisableAccount = "disable account";

	public const string ManageAccountState = "manage account state";

	public const string ProcessApprovalRequest = "process approval request";

	public const string ChangeLogonName = "change logon name";

	public const string ManageGroupMembers = "manage group members";

	public const string AddGroupMembers = "add group members";

	public const string RemoveGroupMembers = "remove group members";

	public const string UnlockAccount = "unlock account";
}

/*
 * Permission entry for the "modify" operation. It adds a property-name list fixed at construction
 * and four boolean flags the caller sets afterwards.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
	public class OperationPermissionModifyPropertiesDto : OperationPermissionDto
	{
		public string[] Properties { get; }
		public bool UserPhoto { get; set; }
		public bool AccountEnableDisable { get; set; }
		public bool AccountUnlock { get; set; }
		public bool GroupRunRuleBasedUpdate { get; set; }

		public OperationPermissionModifyPropertiesDto(string[] properties) : base(ModifyObject)
		{
			Properties = properties;
		}
	}
}

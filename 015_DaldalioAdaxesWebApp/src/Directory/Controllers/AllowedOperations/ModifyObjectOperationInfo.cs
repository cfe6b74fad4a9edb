/*
 * Describes the modify operation with its changeable property names and four settable flags. The
 * controller fills the flags from the unfiltered property rights.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class ModifyObjectOperationInfo : DirectoryObjectOperationInfo
    {
        public ModifyObjectOperationInfo(string[] properties) : base(ModifyObject)
        {
            Properties = properties;
        }

        public string[] Properties { get; }

        public bool UserPhoto { get; set; }

        public bool AccountEnableDisable { get; set; }

        public bool AccountUnlock { get; set; }

        public bool GroupRunRuleBasedUpdate { get; set; }
    }
}

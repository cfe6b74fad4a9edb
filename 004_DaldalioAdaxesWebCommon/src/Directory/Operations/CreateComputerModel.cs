/*
 * Creation request for a computer object: the generic create fields plus a principal key with its
 * own presence flag and a pre-Windows 2000 flag. CreateModelConverter produces this type when the
 * JSON objectType is "computer".
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using Daldalio.Adaxes.Web.Common.Directory.Office365;

    public class CreateComputerModel : CreateDirectoryObjectModel
    {
        private DirectoryObjectKey principalKeyCanJoinComputer;
        /// <summary>
        /// Stored independently of the key. Nothing here forces the flag and the key to agree, so
        /// consumers should read both.
        /// </summary>
        private bool hasPrincipalKeyCanJoinComputerValue;
        private bool isPreWindows2000Computer;

        public CreateComputerModel(DirectoryPropertyModification[] properties, O365AccountPropertiesModification o365, byte[] photo, string objectType, DirectoryObjectKey principalKeyCanJoinComputer, bool hasPrincipalKeyCanJoinComputerValue, bool isPreWindows2000Computer)
            : base(properties, o365, photo, objectType)
        {
            this.principalKeyCanJoinComputer = principalKeyCanJoinComputer;
            this.hasPrincipalKeyCanJoinComputerValue = hasPrincipalKeyCanJoinComputerValue;
            this.isPreWindows2000Computer = isPreWindows2000Computer;
        }

        public DirectoryObjectKey PrincipalKeyCanJoinComputer { get { return this.principalKeyCanJoinComputer; } }
        public bool HasPrincipalKeyCanJoinComputerValue { get { return this.hasPrincipalKeyCanJoinComputerValue; } }
        public bool IsPreWindows2000Computer { get { return this.isPreWindows2000Computer; } }
    }
}

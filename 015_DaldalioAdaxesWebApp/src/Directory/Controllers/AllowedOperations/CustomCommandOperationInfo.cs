/*
 * Describes the customCommand operation together with the set of custom command GUIDs it covers.
 * The set is stored and returned as passed, including null.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class CustomCommandOperationInfo : DirectoryObjectOperationInfo
    {
        private readonly HashSet<Guid> customCommandsId;

        public CustomCommandOperationInfo(HashSet<Guid> customCommandsId)
            : base(CustomCommand)
        {
            this.customCommandsId = customCommandsId;
        }

        public HashSet<Guid> CustomCommandsId
        {
            get { return customCommandsId; }
        }
    }
}

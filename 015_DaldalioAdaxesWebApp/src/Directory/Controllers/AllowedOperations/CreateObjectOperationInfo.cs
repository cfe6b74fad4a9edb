/*
 * Describes the create operation together with the object types that may be created. A null list
 * throws ArgumentNullException, and the stored list instance is returned through the IList
 * property.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class CreateObjectOperationInfo : DirectoryObjectOperationInfo
    {
        private readonly List<string> objectTypes;

        public CreateObjectOperationInfo(List<string> objectTypes) : base(CreateObject)
        {
            if (objectTypes == null)
            {
                throw new ArgumentNullException(nameof(objectTypes));
            }

            this.objectTypes = objectTypes;
        }

        public IList<string> ObjectTypes
        {
            get { return objectTypes; }
        }
    }
}

/*
 * Describes the operation the base registers under the name restoreDeletedObject, together with
 * the object types it applies to.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
  public class RestoreObjectOperationInfo : DirectoryObjectOperationInfo
  {
    private readonly List<string> objectTypes;

    public RestoreObjectOperationInfo(List<string> objectTypes)
      : base("restoreDeletedObject")
    {
      // A null list is rejected at once, so ObjectTypes is never null. The caller's list is kept
      // as is.
      if (objectTypes == null)
      {
        throw new ArgumentNullException("objectTypes");
      }

      this.objectTypes = objectTypes;
    }

    public IList<string> ObjectTypes
    {
      get { return objectTypes; }
    }
  }
}

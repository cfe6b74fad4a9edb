/*
 * Holds two lists of directory objects, one of created objects and one of objects to be deleted,
 * each built on first access so neither property ever returns null.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Reports {
	public class AdditionalSerializationModifications {
		List<IAdmObject> createdObjects;
		List<IAdmObject> objectsToBeDeleted;

		internal List<IAdmObject> CreatedObjects {
			get {
				if (createdObjects == null) {
					createdObjects = new List<IAdmObject>();
				}
				return createdObjects;
			}
		}

		internal List<IAdmObject> ObjectsToBeDeleted {
			get {
				if (objectsToBeDeleted == null) {
					objectsToBeDeleted = new List<IAdmObject>();
				}
				return objectsToBeDeleted;
			}
		}
	}
}

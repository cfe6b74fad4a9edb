/*
 * Event data for object operations. Modify events add the set of changed attribute names and the
 * modified object. Move events add the target container's info. Both build on the object info that
 * the base class holds.
 */
using Daldalio.Adaxes.Adsi.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi
{
	internal class ModifyObjectOperationEventArgs : ObjectOperationEventArgs
	{
		readonly HashSet<string> modifiedAttributes;
		readonly AdmObject modifiedObject;

		public ModifyObjectOperationEventArgs(AdmObjectInfo objectInfo, ICollection<string> modifiedAttributes, AdmObject modifiedObject)
			: base(objectInfo)
		{
			// Copying into an ordinal, case-insensitive set lets a lookup for "Mail" match "mail".
			// Names that differ only in case collapse into one entry.
			this.modifiedAttributes = new HashSet<string>(modifiedAttributes, StringComparer.OrdinalIgnoreCase);
			this.modifiedObject = modifiedObject;
		}

		public HashSet<string> ModifiedAttributes => modifiedAttributes;

		public AdmObject ModifiedObject => modifiedObject;
	}

	internal class MoveObjectOperationEventArgs : ObjectOperationEventArgs
	{
		readonly AdmObjectInfo targetContainerInfo;

		public MoveObjectOperationEventArgs(AdmObjectInfo objectInfo, AdmObjectInfo targetContainerInfo)
			: base(objectInfo)
		{
			this.targetContainerInfo = targetContainerInfo;
		}

		public AdmObjectInfo TargetContainerInfo => targetContainerInfo;
	}
}

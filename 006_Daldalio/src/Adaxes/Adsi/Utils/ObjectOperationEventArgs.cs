/*
 * Base event data that holds the info of the object an operation targets, set once at
 * construction.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Utils
{
	internal class ObjectOperationEventArgs : EventArgs
	{
		private readonly AdmObjectInfo objectInfo;

		public ObjectOperationEventArgs(AdmObjectInfo objectInfo)
		{
			this.objectInfo = objectInfo;
		}

		public AdmObjectInfo ObjectInfo => objectInfo;
	}
}

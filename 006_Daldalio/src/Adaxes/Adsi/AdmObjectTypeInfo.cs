/*
 * Holds an immutable pair of types for a directory object: a pipelined object type, which may be
 * null, and a primary interface type, which the constructor requires.
 */
using System;
namespace Daldalio.Adaxes.Adsi
{
	public class AdmObjectTypeInfo
	{
		public AdmObjectTypeInfo(Type pipelinedType, Type primaryInterface)
		{
			if (primaryInterface == null)
			{
				throw new ArgumentNullException("primaryInterface");
			}
			this.pipelinedType = pipelinedType;
			this.primaryInterface = primaryInterface;
		}
		public Type PipelinedObjectType
		{
			get
			{
				return pipelinedType;
			}
		}
		public Type PrimaryInterfaceType
		{
			get
			{
				return primaryInterface;
			}
		}
		private Type pipelinedType;
		private Type primaryInterface;
	}
}

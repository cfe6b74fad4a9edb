/*
 * An exception that carries a fixed HResult. The shorter constructors chain to the full one,
 * passing null for the missing message and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class UnknownSchemaObjectException : DirectoryComException
	{
		public UnknownSchemaObjectException()
			: this(null)
		{
		}
		public UnknownSchemaObjectException(string message)
			: this(message, null)
		{
		}
		public UnknownSchemaObjectException(string message, Exception inner)
			: base(message, -2147463164, inner)
		{
		}
		/// <summary>
		/// HResult is restored from the serialized data by the base constructor.
		/// </summary>
		protected UnknownSchemaObjectException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}

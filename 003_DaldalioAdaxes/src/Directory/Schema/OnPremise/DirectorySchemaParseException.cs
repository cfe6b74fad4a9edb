/*
 * A serializable exception derived from DirectorySchemaException that adds no members. Each of its
 * four constructors passes its message, inner exception or serialization data to the matching base
 * constructor.
 */
using System;

namespace Daldalio.Adaxes.Directory.Schema.OnPremise
{
	[Serializable]
	public class DirectorySchemaParseException : DirectorySchemaException
	{
		public DirectorySchemaParseException()
		{            
		}


		public DirectorySchemaParseException(string message)
			: base(message)
		{}


		public DirectorySchemaParseException(string message, Exception innerException)
			: base(message, innerException)
		{}


		protected DirectorySchemaParseException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base (info, context)
		{}
	}
}

/*
 * SecurityException subtype for a rejected deserialization, with the usual constructors plus the
 * protected one used when the exception itself is deserialized.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Serialization
{
	[Serializable]
	public class UnsafeDeserializationException : SecurityException
	{
		public UnsafeDeserializationException()
			: base()
		{
		}

		public UnsafeDeserializationException(string message)
			: base(message)
		{
		}

		public UnsafeDeserializationException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected UnsafeDeserializationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public static UnsafeDeserializationException CreateFor(string typeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(typeName, nameof(typeName));

			// Fills the resource template with the type name using the current culture; a null or
			// empty name throws before formatting.
			return new UnsafeDeserializationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorDeserializationNotAllowedTemplate, typeName));
		}
	}
}

using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.Directory.ValueReferences
{
	/// <summary>
	/// Exception raised when client failed to resolve value references.
	/// </summary>
	[Serializable()]
	public class ResolveValueReferencesException : Exception
	{
		/// <summary>
		/// Class instance constructor.
		/// </summary>
		public ResolveValueReferencesException()
			: base()
		{
		}

		/// <summary>
		/// Class instance constructor.
		/// </summary>
		/// <param name="message">
		/// Exception's message string.
		/// </param>
		public ResolveValueReferencesException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// Class instance constructor.
		/// </summary>
		/// <param name="message">
		/// Exception's message string.
		/// </param>
		/// <param name="innerException">
		/// Inner exception.
		/// </param>
		public ResolveValueReferencesException( string message, Exception innerException )
			: base( message, innerException )
		{
		}

		/// <summary>
		/// Class instance constructor.
		/// </summary>
		/// <param name="info">
		/// The data needed to serialize or deserialize an object.
		/// </param>
		/// <param name="context">
		/// The source and destination of a given serialized stream. 
		/// </param>
		protected ResolveValueReferencesException( [JetBrains.Annotations.NotNull] SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}
	}
}

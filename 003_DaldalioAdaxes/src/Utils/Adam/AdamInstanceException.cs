using System;
using System.Management.Automation;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils.Adam
{
	/// <summary>
	/// <para>The exception that is thrown when an ADAM instance-related
	/// operation fails.</para>
	/// </summary>
	[Serializable]
	public class AdamInstanceException : Exception
	{
		/// <inheritdoc />
		public AdamInstanceException()
		{
		}

		/// <inheritdoc />
		public AdamInstanceException( string message )
			: base( message )
		{
		}

		/// <inheritdoc />
		public AdamInstanceException( string message, Exception innerException )
			: base( message, innerException )
		{
		}

		/// <inheritdoc />
		protected AdamInstanceException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
		) : base( info, context )
		{
		}
	}
}

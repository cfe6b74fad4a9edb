using System;
using System.Management.Automation;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Schema;

using Daldalio.Adaxes.Utils.Adam;

namespace Daldalio.Adaxes.Utils.Adam
{
	/// <summary>
	/// <para>The exception that is thrown when ldifde.exe returns
	/// an error.</para>
	/// </summary>
	[Serializable]
	public class LdifdeException : System.Exception
	{
		/// <summary>
		/// <para>Initializes a new instance of the
		/// <see cref="LdifdeException" /> class.</para>
		/// </summary>
		public LdifdeException()
		{
		}

		/// <summary>
		/// <para>Initializes a new instance of the
		/// <see cref="LdifdeException" /> class with a specified error
		/// message.</para>
		/// </summary>
		public LdifdeException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// <para>Initializes a new instance of the
		/// <see cref="LdifdeException" /> class with a specified error
		/// message and a reference to the inner exception that is the cause
		/// of this exception.</para>
		/// </summary>
		public LdifdeException( string message, Exception innerException )
			: base( message, innerException )
		{
		}

		/// <summary>
		/// <para>Initializes a new instance of the
		/// <see cref="LdifdeException" /> class with serialized data.</para>
		/// </summary>
		protected LdifdeException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
		) : base( info, context )
		{
		}
	}
}

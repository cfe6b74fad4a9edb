using System;
using System.Security.Principal;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Represents a SID that relates to a domain builtin group located in a specific domain
	/// (for example, the Account Operators group in a certain domain).
	/// Identified by the group SID and the domain SID: the base SID and the <see cref="DomainSid"/> 
	/// property, respectively.
	/// </summary>
	[Serializable]
	public class FullQualifiedBuiltinSid : Sid
	{
		#region Public methods - Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FullQualifiedBuiltinSid" /> class.
		/// </summary>
		/// <param name="sid">The binary sid.</param>
		/// <param name="domainSid">The domain sid.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="domainSid"/> is a null reference.</exception>
		public FullQualifiedBuiltinSid(SecurityIdentifier sid, SecurityIdentifier domainSid)
			: base(sid)
		{
			// The base constructor has already run by the time this throws.
			if (domainSid == null)
			{
				throw new ArgumentNullException(domainSidName);
			}

			this.domainSid = domainSid;
		}
		#endregion

		#region Implementation of ISerializable and finalization

		/// <summary>
		/// Creates an instance of the <see cref="FullQualifiedBuiltinSid"/> class with
		/// the specified serialization information and context, as part of its (de)serialization mechanism. 
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		/// <exception cref="ArgumentNullException"><paramref name="info"/> is a null reference.</exception>
		protected FullQualifiedBuiltinSid(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Reads the byte array that GetObjectData stores under the same key. Renaming
			// domainSidName breaks reading data serialized earlier.
			byte[] binaryDomainSid = (byte[]) info.GetValue(domainSidName, typeof(byte[]));
			this.domainSid = new SecurityIdentifier(binaryDomainSid, 0);
		}

		/// <summary>
		/// Populates a <see cref="SerializationInfo" /> with the data needed to serialize 
		/// the target object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> object to populate with data.</param>
		/// <param name="context">The destination for this serialization and also the source (unused).</param>
		/// <exception cref="ArgumentNullException"><paramref name="info"/> is a null reference.</exception>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			//Call the base class save method
			base.GetObjectData(info, context);

			//Convert SID to binary form
			byte[] binaryDomainSid = new byte[this.domainSid.BinaryLength];
			// Stored in binary form so the deserialization constructor can rebuild it with
			// SecurityIdentifier(byte[], int).
			this.domainSid.GetBinaryForm(binaryDomainSid, 0);

			// Provide the necessary data.
			info.AddValue(domainSidName, binaryDomainSid);
		}
		#endregion

		#region Public methods - Object: Equality

		/// <summary>
		/// Determines whether a specified <see cref="FullQualifiedBuiltinSid"/> object is equal to the current <see cref="FullQualifiedBuiltinSid"/>.
		/// Two <see cref="FullQualifiedBuiltinSid"/> objects are equal if they are both non-null references to the same instance,
		/// or they are both non-null references to two instances that are representing the same SIDs and the same domain SIDs.
		/// A non-null reference is always unequal to a null reference.
		/// </summary>
		/// <param name="obj">The object to compare with the current instance.</param>
		/// <returns>
		/// <b>true</b> if the <paramref name="obj"/> and the current instance are equal, otherwise <b>false</b>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (obj == this)
			{
				return true;
			}

			FullQualifiedBuiltinSid otherQualifiedSid = obj as FullQualifiedBuiltinSid;
			// A plain Sid or any other type gives null here, so it is never equal to this class
			// even when the group SIDs match.
			if ((Sid) otherQualifiedSid == null)
			{
				return false;
			}

			// Both the group SID (through the base comparison) and the domain SID must match. The
			// same builtin group in two domains is unequal.
			return base.Equals(obj) &&
				   object.Equals(this.domainSid, otherQualifiedSid.domainSid);
		}

		/// <summary>
		/// Gets a unique hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance.
		/// </returns>
		public override int GetHashCode()
		{
			// The domain SID is mixed in so the hash agrees with Equals: equal instances always
			// hash equal, and the same group in different domains usually hashes apart.
			return unchecked(980425079 ^ base.GetHashCode() ^ this.domainSid.GetHashCode());
		}

		#endregion

		#region Public properties - Full-qualified SID

		/// <summary>
		/// Gets the domain section of the full-qualified SID that identifies the domain in the network.
		/// </summary>
		/// <value>
		/// The domain SID.
		/// </value>
		public SecurityIdentifier DomainSid
		{
			// Never null after construction: the public constructor throws on null, and
			// deserialization always builds a new SecurityIdentifier.
			get { return this.domainSid; }
		}

		#endregion

		#region Private fields

		/// <summary>
		/// A domain SID.
		/// </summary>
		private SecurityIdentifier domainSid;

		/// <summary>
		/// A domain SID name used in serialization and deserialization.
		/// </summary>
		private const string domainSidName = "domainSid";

		#endregion
	}
}

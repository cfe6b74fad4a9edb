using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// Represents a SPMLv2 "identifierType" element in the schema.
	/// </summary>
	public abstract class Identifier : Extensible
	{
        private string id;

		/// <summary>
		/// Standard default constructor. Required for XML deserialization.
		/// </summary>
		protected Identifier()
		{
		}
        
		/// <summary>
		/// Constructs an instance of <see cref="Identifier"/>.
		/// </summary>
		/// <param name="id">The unique identifier.</param>
		protected Identifier(string id)
		{
			// Null is accepted and stored as it is.
			this.Id = id;
		}

        #region Object overrides

		/// <summary>
		/// Indicates whether the current object is equal to <paramref name="obj"/> by value.
		/// </summary>
		/// <param name="obj">
		/// The <see cref="Object"/> to be compared with the current object.
		/// </param>
		/// <returns>
		/// <b>true</b> if <paramref name="obj"/> is equal to the current object by value; <b>false</b> otherwise.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}
            Identifier identifier = obj as Identifier;
            if (identifier == null)
            {
                return false;
            }
			// Extensible compares the open content; only the Id is compared here.
			if (!base.Equals(obj))
			{
				return false;
			}
            // Ordinal comparison makes ids equal only when they are character-for-character the
            // same, with case counting. Two null ids are equal.
            return StringComparer.Ordinal.Equals(Id, identifier.Id);
		}

		/// <summary>
		/// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures
		/// like a hash table.
		/// </summary>
		/// <returns>
		/// An integer that represents the hash code for the current object.
		/// </returns>
		public override int GetHashCode()
		{
			// A null Id adds 0, so it matches the null case in Equals.
			return base.GetHashCode() ^
				(Id == null ? 0 : StringComparer.Ordinal.GetHashCode(Id)) ^
				-130542382;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the unique identifier.
		/// </summary>
		[XmlAttribute("ID")]
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

		#endregion
	}
}

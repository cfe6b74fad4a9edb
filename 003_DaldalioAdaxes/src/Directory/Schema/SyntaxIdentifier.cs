using System;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Provides an identifier for a syntax type with configurable options.
	/// </summary>
	/// <remarks>
	/// An instance of this struct can be used as a dictionary key.
	/// </remarks>
	[Serializable]
   public readonly struct SyntaxIdentifier
	{
		/// <summary>
		/// Type and options together form the identity, so two identifiers with the same type but
		/// different options are separate dictionary keys.
		/// </summary>
		private readonly SyntaxType type;
		private readonly int options;

		/// <summary>
		/// Initializes a new instance of the <see cref="SyntaxIdentifier"/> struct.
		/// </summary>
		/// <param name="type">Syntax type.</param>
		/// <param name="options">Syntax options.</param>
		public SyntaxIdentifier(SyntaxType type, int options = 0)
		{
			this.type = type;
			this.options = options;
		}
		
		/// <summary>
		/// Gets the syntax type.
		/// </summary>
		public SyntaxType Type => type;

		/// <summary>
		/// Gets the syntax options.
		/// </summary>
		/// <value>
		/// The set of options stored in a 4 byte bitmask.
		/// </value>
		public int Options => options;

		/// <summary>
		/// Options of the values AD keeps in UTC time format (oMSyntax 23).
		/// </summary>
		public const int PropertyGeneratedValue = Syntaxes.OptionFlags.UtcTime;
		
		/// <summary>
		/// Determines whether the specified <see cref="object"/>, is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
		/// <returns><c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.</returns>
		public override bool Equals(object obj)
		{
			// Null and boxed values of any other type compare unequal.
			if (obj is SyntaxIdentifier other)
			{
				return Equals(other);
			}

			return false;
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms 
		/// and data structures like a hash table.
		/// </returns>
		public override int GetHashCode()
		{
			// The type is multiplied by 397 before the XOR so that type and option bits mix. For
			// example, type 0x100 with options 1 gives 256 * 397 = 101632, then ^ 1 = 101633. This
			// must use the same fields as Equals.
			return ((int)type * 397) ^ options;
		}

		/// <summary>
		/// Returns a string that represents this instance.
		/// </summary>
		/// <returns>
		/// A string that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Options appear only when non-zero, in hex without a prefix. For example, options 17
			// renders as "(11)" after the type name.
			if (options == 0)
				return type.ToString("G");

			return string.Format(CultureInfo.CurrentCulture, "{0} ({1})",
				type.ToString("G"), options.ToString("X", CultureInfo.InvariantCulture));
		}

	   /// <summary>
	   /// Indicates whether the left member is equal the right one.
	   /// </summary>
	   /// <param name="left">Left member.</param>
	   /// <param name="right">Right member.</param>
	   /// <returns>
	   /// <c>True</c> if the left member equal to the right one; otherwise, <c>false</c>.
	   /// </returns>
	   public static bool operator ==(SyntaxIdentifier left, SyntaxIdentifier right)
	   {
		   return left.Equals(right);
	   }
		
	   /// <summary>
	   /// Indicates whether the left member is not equal the right one.
	   /// </summary>
	   /// <param name="left">Left member.</param>
	   /// <param name="right">Right member.</param>
	   /// <returns>
	   /// <c>True</c> if the left member not equal to the right one; otherwise, <c>false</c>.
	   /// </returns>
	   public static bool operator !=(SyntaxIdentifier left, SyntaxIdentifier right)
	   {
		   return !left.Equals(right);
	   }

	   /// <summary>
	   /// Indicates whether the current object is equal to another object of the same type.
	   /// </summary>
	   /// <param name="other">An object to compare with this object.</param>
	   /// <returns>
	   /// True if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
	   /// </returns>
	   public bool Equals(SyntaxIdentifier other)
	   {
		   // Keep this in step with GetHashCode: equality uses exactly type and options.
		   return type == other.type && options == other.options;
	   }
	}
}

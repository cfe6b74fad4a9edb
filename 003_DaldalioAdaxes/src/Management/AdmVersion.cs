using System;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents version of any component.
	/// </summary>
	[Serializable]
	public class AdmVersion : IAdmVersion, IComparable<AdmVersion>
	{
		#region Construction

		/// <summary>
		/// Default constructor.
		/// </summary>
		public AdmVersion() { }

		/// <summary>
		/// Creates initialized object
		/// </summary>
		/// <param name="major">Major version number.</param>
		/// <param name="minor">Minor version number.</param>
		public AdmVersion(int major, int minor)
			: this(new Version(major, minor))
		{ }

		/// <summary>
		/// Creates initialized object
		/// </summary>
		/// <param name="str">String that represent version.</param>
		public AdmVersion(string str)
			: this(new Version(str))
		{ }

		/// <summary>
		/// Null is not rejected here; Equals and GetHashCode tolerate a null version, but the other
		/// members would throw.
		/// </summary>
		internal AdmVersion(Version version)
		{
			this.version = version;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Build number.
		/// </summary>
		public int Build
		{
			// Build and Revision come from System.Version and are -1 when unset, so "2.1" gives
			// Build -1.
			get { return this.version.Build; }
		}

		/// <summary>
		/// Major version number.
		/// </summary>
		public int Major
		{
			get { return this.version.Major; }
		}

		/// <summary>
		/// Minor version number.
		/// </summary>
		public int Minor
		{
			get { return this.version.Minor; }
		}

		/// <summary>
		/// Revision number.
		/// </summary>
		public int Revision
		{
			get { return this.version.Revision; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The string representation of that version 
		/// </summary>
		/// <returns>The string representation of version.</returns>
		public override string ToString()
		{
			return this.version.ToString();
		}

		/// <summary>
		/// Compares version with specified string.
		/// </summary>
		/// <param name="versionArg">Specific string.</param>
		/// <returns>-1 if less; 0 if equal; 1 if greater.</returns>
		public int CompareTo(string versionArg)
		{
			// Throws if versionArg is null or not a valid version string.
			return this.version.CompareTo(new Version(versionArg));
		}

		/// <summary>
		/// Compares version with specified object.
		/// </summary>
		/// <param name="other">The <see cref="AdmVersion">AdmVersion</see> object to compare with the current instance.</param>
		/// <returns>-1 if less; 0 if equal; 1 if greater.</returns>
		public int CompareTo(AdmVersion other)
		{
			// Any instance sorts after null.
			if (other == null)
			{
				return 1;
			}

			return this.version.CompareTo(other.version);
		}

		/// <summary>
		/// Equality compares the wrapped System.Version, so "2.1" and "2.1.0" differ because unset
		/// parts are -1 versus 0.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if ((object)this == obj)
			{
				return true;
			}

			var other = obj as AdmVersion;
			if (other == null)
			{
				return false;
			}

			return Object.Equals(this.version, other.version);
		}

		public override int GetHashCode()
		{
			if (this.version != null)
			{
				return this.version.GetHashCode();
			}
			
			return 0;
		}

		#endregion

		#region Operators

		/// <summary>
		/// Compares versions
		/// </summary>
		/// <param name="left">The <see cref="AdmVersion">AdmVersion</see> object to compare.</param>
		/// <param name="right">The <see cref="AdmVersion">AdmVersion</see> object to compare with.</param>
		/// <returns>True; equal; false otherwise.</returns>
		public static bool operator ==(AdmVersion left, AdmVersion right)
		{
			return Object.Equals(left, right);
		}

		/// <summary>
		/// Compares versions
		/// </summary>
		/// <param name="left">The <see cref="AdmVersion">AdmVersion</see> object to compare.</param>
		/// <param name="right">The <see cref="AdmVersion">AdmVersion</see> object to compare with.</param>
		/// <returns>False if equal; true otherwise.</returns> 
		public static bool operator !=(AdmVersion left, AdmVersion right)
		{
			return !Object.Equals(left, right);
		}

		/// <summary>
		/// Compares versions
		/// </summary>
		/// <param name="left">The <see cref="AdmVersion">AdmVersion</see> object to compare.</param>
		/// <param name="right">The <see cref="AdmVersion">AdmVersion</see> object to compare with.</param>
		/// <returns>True if first version less; false otherwise.</returns>
		public static bool operator <(AdmVersion left, AdmVersion right)
		{
            // Null sorts below every instance, and null < null is false.
            if (left == null)
                return right != null;

		    return left.CompareTo(right) < 0;
		}

		/// <summary>
		/// Compares versions
		/// </summary>
		/// <param name="left">The <see cref="AdmVersion">AdmVersion</see> object to compare.</param>
		/// <param name="right">The <see cref="AdmVersion">AdmVersion</see> object to compare with.</param>
		/// <returns>True if first version less or equal; false otherwise.</returns>
		public static bool operator <=(AdmVersion left, AdmVersion right)
		{
			// Equality is checked first so that null <= null is true even though null < null is
			// false.
			return Object.Equals(left, right) || left < right;
		}

		/// <summary>
		/// Compares versions
		/// </summary>
		/// <param name="left">The <see cref="AdmVersion">AdmVersion</see> object to compare.</param>
		/// <param name="right">The <see cref="AdmVersion">AdmVersion</see> object to compare with.</param>
		/// <returns>True if first version greater; false otherwise.</returns>
		public static bool operator >(AdmVersion left, AdmVersion right)
		{
            // Null is never greater than anything, matching the ordering in the less-than
            // operator.
            if (left == null)
                return false;

		    return left.CompareTo(right) > 0;
		}

		/// <summary>
		/// Compares versions
		/// </summary>
		/// <param name="left">The <see cref="AdmVersion">AdmVersion</see> object to compare.</param>
		/// <param name="right">The <see cref="AdmVersion">AdmVersion</see> object to compare with.</param>
		/// <returns>True if first version greater or equal; false otherwise.</returns>
		public static bool operator >=(AdmVersion left, AdmVersion right)
		{
			return Object.Equals(left, right) || left > right;
		}

		#endregion

		#region Private fields

		private Version version;

		#endregion
	}
}

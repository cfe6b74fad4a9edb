using System;
using System.Security;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents a version of a component (a MMC snap-in, an Adaxes service bundle, etc).
	/// </summary>
	[ComVisible(true)]
	[Serializable]
	public class AdmVersion : IAdmVersion, IComparable<AdmVersion>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmVersion" /> class.
		/// </summary>
		public AdmVersion()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmVersion" /> class using the provided
		/// major and minor parts of the version.
		/// </summary>
		/// <param name="major">The major part of the version.</param>
		/// <param name="minor">The minor part of the version.</param>
		public AdmVersion(int major, int minor)
			: this(new Version(major, minor))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmVersion" /> class using the provided
		/// string representation of the version.
		/// </summary>
		/// <param name="str">The string representation of the version in the "major.minor[.build[.revision]]" format.</param>
		/// <remarks>The string representation should conform to the "major.minor[.build[.revision]]"
		/// format.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="str" /> is
		/// <see langword="null" />.</exception>
		/// <exception cref="ArgumentException"><paramref name="str" /> does not conform to the
		/// "major.minor[.build[.revision]]" format.</exception>
		public AdmVersion(string str)
			: this(new Version(str))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmVersion" /> class using the provided
		/// <see cref="Version" /> object.
		/// </summary>
		/// <param name="version">The <see cref="Version" /> instance to wrap.</param>
		internal AdmVersion(Version version)
		{
			// The parameterless constructor leaves this null. Major, Minor, Build and Revision
			// then throw NullReferenceException, while GetHashCode returns 0.
			this.version = version;
		}

		/// <summary>
		/// Gets the build part of the version.
		/// </summary>
		public int Build
		{
			// This is -1 when the wrapped version was created with only major and minor parts, for
			// example "3.2".
			get { return this.version.Build; }
		}

		/// <summary>
		/// Gets the major part of the version.
		/// </summary>
		public int Major
		{
			get { return this.version.Major; }
		}

		/// <summary>
		/// Gets the minor part of the version.
		/// </summary>
		public int Minor
		{
			get { return this.version.Minor; }
		}

		/// <summary>
		/// Gets the revision part of the version.
		/// </summary>
		public int Revision
		{
			// This is -1 when the wrapped version has no revision part, for example "3.2.1".
			get { return this.version.Revision; }
		}

		/// <summary>
		/// Converts the value of the current <see cref="AdmVersion" /> object to its equivalent
		/// string representation.
		/// </summary>
		/// <returns>The string representation of the value of this <see cref="AdmVersion" /> object,
		/// as specified by the "major[.minor[.build[.revision]]]" format.</returns>
		public override string ToString()
		{
			return this.version.ToString();
		}

		/// <summary>
		/// Compares the current instance with a specified <see cref="AdmVersion" /> and indicates
		/// whether the current instance precedes, follows, or occurs in the same position in the sort
		/// order as the specified <see cref="AdmVersion" />.
		/// </summary>
		/// <param name="versionArg">A version string to compare.</param>
		/// <returns><para>1 if the instance is greater than <paramref name="versionArg" />.</para>
		/// <para>0 if the instance is equal to <paramref name="versionArg" />.</para>
		/// <para>-1 if the instance is less than <paramref name="versionArg" />.</para>
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="versionArg" /> is
		/// <see langword="null" />.</exception>
		/// <exception cref="FormatException"><paramref name="versionArg" /> has fewer than two or
		/// more than four components.</exception>
		/// <exception cref="ArgumentOutOfRangeException">A major, minor, build, or revision component
		/// in <paramref name="versionArg" /> is less than zero.</exception>
		public int CompareTo(string versionArg)
		{
			// The string is parsed on every call. Because missing parts count as -1, "3.2"
			// compares below "3.2.0".
			return this.version.CompareTo(new Version(versionArg));
		}

		/// <summary>
		/// Compares the current instance with a specified <see cref="AdmVersion" /> object and
		/// indicates whether the current instance precedes, follows, or appears in the same position in
		/// the sort order as the specified <see cref="AdmVersion" /> object.
		/// </summary>
		/// <param name="other">An <see cref="AdmVersion" /> object to compare, or
		/// <see langword="null" />.</param>
		/// <returns>A signed integer that indicates the relative values of this instance and the
		/// <paramref name="other" /> parameter.</returns>
		/// <seealso cref="Version.CompareTo(Version)" />
		public int CompareTo(AdmVersion other)
		{
			// A null argument sorts first, so any instance compares greater than null.
			if (other == null)
			{
				//anything is greater than null
				return 1;
			}

			return this.version.CompareTo(other.version);
		}

		/// <summary>
		/// Returns a value indicating whether this instance is equal to a specified
		/// <see cref="Object" />.
		/// </summary>
		/// <param name="obj">An object to compare with this instance.</param>
		/// <returns>
		/// 	<see langword="true" /> if <paramref name="obj" /> is a <see cref="AdmVersion" /> and
		/// equals the value of this instance; otherwise, <see langword="false" />.</returns>
		/// <seealso cref="Object.Equals(Object)" />
		/// <seealso cref="Version.Equals(Object)" />
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				//this is the same object
				return true;
			}

			AdmVersion version = obj as AdmVersion;
			if (version == null)
			{
				//obj is not an AdmVersion
				return false;
			}

			// Equality is by value of the wrapped Version. Two instances both built with the
			// parameterless constructor are equal, because both wrap null.
			return object.Equals(this.version, version.version);
		}

		/// <summary>
		/// Returns the hashcode for this <see cref="AdmVersion" />.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		/// <seealso cref="Object.GetHashCode()" />
		/// <seealso cref="Version.GetHashCode()" />
		public override int GetHashCode()
		{
			return this.version == null ? 0 : version.GetHashCode();
		}

		public static bool operator ==(AdmVersion left, AdmVersion right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(AdmVersion left, AdmVersion right)
		{
			return !object.Equals(left, right);
		}

		public static bool operator <(AdmVersion left, AdmVersion right)
		{
			// A null left operand is less than any non-null right operand, and null is not less
			// than null.
			if (left == null)
			{
				return (right != null);
			}
			return left.CompareTo(right) < 0;
		}

		public static bool operator <=(AdmVersion left, AdmVersion right)
		{
			// This is true when both operands are null. The null check inside operator < keeps a
			// null left operand from throwing.
			return object.Equals(left, right) || left < right;
		}

		public static bool operator >(AdmVersion left, AdmVersion right)
		{
			// A null left operand is never greater, even when the right operand is null.
			if (left == null)
			{
				return false;
			}
			return left.CompareTo(right) > 0;
		}

		public static bool operator >=(AdmVersion left, AdmVersion right)
		{
			// If left is null and right is non-null, this returns false, because operator >
			// returns false for a null left operand.
			return object.Equals(left, right) || left > right;
		}

		private Version version;
	}
}

using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
	/// <summary>
	/// Defines the configuration schema for <see cref="MemberOfOperationParameters"/>.
	/// </summary>
	public class DirectoryObjectMemberOfOperationParametersElement : OperationParametersBaseElement,
		IEquatable<DirectoryObjectMemberOfOperationParametersElement>
	{
		/// <summary>
		/// One constant feeds both the attribute and the indexer, so the XML tag and the lookup key
		/// stay the same.
		/// </summary>
		private const string parametersElementName = "parameters";

		#region IEquatable<DirectoryObjectMemberOfOperationParametersElement> Members

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(DirectoryObjectMemberOfOperationParametersElement other)
		{
			if (other == null)
				return false;

			if (Object.ReferenceEquals(this, other))
				return true;

			// Equality depends only on Parameters. Two instances with equal Parameters are equal
			// even when they are different objects.
			if (Parameters.Equals(other.Parameters))
				return true;

			return false;
		}
		#endregion


		#region public members
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (Object.ReferenceEquals(this, obj))
				return true;

			// The exact type must match, so an instance of a derived class never equals a base
			// instance here.
			if (obj.GetType() != this.GetType())
				return false;

			return Equals((DirectoryObjectMemberOfOperationParametersElement)obj);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode()
				^ Parameters.GetHashCode();
		}

		/// <summary>
		/// Creates a copy of current object.
		/// </summary>
		/// <returns></returns>
		public override Object GetDeepCopy()
		{
			// The copy is only as deep as CopyTo makes it.
			DirectoryObjectMemberOfOperationParametersElement result = new DirectoryObjectMemberOfOperationParametersElement();
			this.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Indicates whether this instance has the default value.
		/// </summary>
		/// <returns></returns>
		public override bool IsDefault()
		{
			// Compares with a freshly constructed instance, so "default" means Parameters equals a
			// new, unconfigured one.
			DirectoryObjectMemberOfOperationParametersElement def = new DirectoryObjectMemberOfOperationParametersElement();
			if (this.Equals(def))
				return true;
			return false;
		}

		/// <summary>
		/// Gets the default instance of this class.
		/// </summary>
		/// <returns></returns>
		public override Object GetDefault()
		{
			return new DirectoryObjectMemberOfOperationParametersElement();
		}

		/// <summary>
		/// Implements the copy-to operation for this instance.
		/// </summary>
		/// <param name="destination"></param>
		public override void CopyTo(Object destination)
		{
			// A destination of another type throws InvalidCastException, and null fails at
			// dst.Parameters.
			DirectoryObjectMemberOfOperationParametersElement dst = (DirectoryObjectMemberOfOperationParametersElement)destination;
			// Copies into the destination's existing Parameters object instead of replacing it.
			this.Parameters.CopyTo(dst.Parameters);
		}
		#endregion

		#region public properties
		/// <summary>
		/// Gets the additional parameters for the memberOf operation.
		/// </summary>
		[ConfigurationProperty(parametersElementName)]
		public DirectoryObjectMemberOfParametersElement Parameters
		{
			// "as" yields null, not an exception, if the stored value has another type.
			get { return this[parametersElementName] as DirectoryObjectMemberOfParametersElement; }
			set { this[parametersElementName] = value; }
		}
		#endregion

	}
}

/*
 * Wraps the members and member-of filter settings as operation parameter elements under a nested
 * "parameters" element, so each can be compared, copied, defaulted and tested for being at its
 * defaults. Equality and copying both delegate to the nested element. IsDefault and GetDefault
 * rely on a freshly constructed instance carrying only the declared property defaults.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Represents parameters of object's members which are required to load information
	/// </summary>
	public class DirectoryObjectMembersOperationParametersElement: OperationParametersBaseElement,
		IEquatable<DirectoryObjectMembersOperationParametersElement>
	{
		/// <summary>
		/// Name of the nested child element in configuration, shared by the property attribute and
		/// the indexer.
		/// </summary>
		private const string parametersElementName = "parameters";

		public bool Equals(DirectoryObjectMembersOperationParametersElement other)
		{
			if(ReferenceEquals(null,other))
			{
				return false;
			}
			if(ReferenceEquals(this,other))
			{
				return true;
			}
			// Equality is decided entirely by the nested parameters element's value equality.
			if (Parameters.Equals( other.Parameters))
			{
				return true;
			}
			return false;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DirectoryObjectMembersOperationParametersElement)obj);
		}

		public override int GetHashCode()
		{
			// Combines the base hash with the nested element's hash by XOR.
			var result = base.GetHashCode() ^ Parameters.GetHashCode();
			
			return result;
		}

		/// <summary>
		/// Builds a new instance and writes this instance's values into the new instance's
		/// parameters element.
		/// </summary>
		public override object GetDeepCopy()
		{
			var dst = new DirectoryObjectMembersOperationParametersElement();
			CopyTo(dst);
			return dst;
		}

		/// <summary>
		/// Compares against a new instance, whose nested settings are the declared defaults:
		/// enabled false, objectType None, ldapFilter empty, filterBy Unknown. Changing any one of
		/// them makes this return false.
		/// </summary>
		public override bool IsDefault()
		{
			var copy = new DirectoryObjectMembersOperationParametersElement();
			if (Equals(copy))
			{
				return true;
			}
			return false;
		}

		public override object GetDefault()
		{
			var result = new DirectoryObjectMembersOperationParametersElement();
			return result;
		}

		/// <summary>
		/// The destination must be this same type; any other type fails the cast with
		/// InvalidCastException. Only the nested parameters are copied.
		/// </summary>
		public override void CopyTo(object destination)
		{
			var dst = (DirectoryObjectMembersOperationParametersElement)destination;
			Parameters.CopyTo(dst.Parameters);
		}

		[ConfigurationProperty(parametersElementName)]
		public DirectoryObjectMembersParametersElement Parameters
		{
			// The as cast yields null rather than throwing if the stored value is not of the
			// expected type.
			get { return this[parametersElementName] as DirectoryObjectMembersParametersElement; }
			set { this[parametersElementName] = value; }
		}
	}

	/// <summary>
	/// Represents parameters of object's memberOf which are required to load information
	/// </summary>
	public class DirectoryObjectMemberOfOperationParametersElement: OperationParametersBaseElement,
		IEquatable<DirectoryObjectMemberOfOperationParametersElement>
	{
		private const string parametersElementName = "parameters";

		public bool Equals(DirectoryObjectMemberOfOperationParametersElement other)
		{
			if(ReferenceEquals(null,other))
			{
				return false;
			}
			if(ReferenceEquals(this,other))
			{
				return true;
			}
			if (Parameters.Equals(other.Parameters))
			{
				return true;
			}
			return false;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DirectoryObjectMemberOfOperationParametersElement)obj);
		}

		public override int GetHashCode()
		{
			var result = base.GetHashCode() ^ Parameters.GetHashCode();
			return result;
		}

		public override object GetDeepCopy()
		{
			// Same deep-copy pattern as the members element, for the member-of settings.
			var dst = new DirectoryObjectMemberOfOperationParametersElement();
			CopyTo(dst);
			return dst;
		}

		public override bool IsDefault()
		{
			// The defaults here are enabled false, group scope and group type None, an empty
			// filter, and filterBy None.
			var copy = new DirectoryObjectMemberOfOperationParametersElement();
			if (Equals(copy))
			{
				return true;
			}
			return false;
		}

		public override object GetDefault()
		{
			var result = new DirectoryObjectMemberOfOperationParametersElement();
			return result;
		}

		public override void CopyTo(object destination)
		{
			// A destination of another type fails the cast with InvalidCastException.
			var dst = (DirectoryObjectMemberOfOperationParametersElement)destination;
			Parameters.CopyTo(dst.Parameters);
		}

		[ConfigurationProperty(parametersElementName)]
		public DirectoryObjectMemberOfParametersElement Parameters
		{
			get { return this[parametersElementName] as DirectoryObjectMemberOfParametersElement; }
			set { this[parametersElementName] = value; }
		}
	}
}

/*
 * Exposes the reset-password parameters as an operation parameter element. Equality, deep copying
 * and default detection all work only through the nested parameters element.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ResetPassword
{
	/// <summary>
	/// Parameters of the Reset Password operation on selected list rows: the shared
	/// reset-password parameters under a "parameters" element.
	/// </summary>
	public class ResetPasswordOperationParametersElement : OperationParametersBaseElement,
		IEquatable<ResetPasswordOperationParametersElement>
	{
		private const string parametersElementName = "parameters";

		public bool Equals(ResetPasswordOperationParametersElement other)
		{
			if (other == null)
				return false;

			if (Object.ReferenceEquals(this, other))
				return true;

			// Two elements are equal when their nested parameters compare equal; nothing else is
			// compared.
			return Parameters.Equals(other.Parameters);
		}

		public override bool Equals(object obj)
		{
			// An exact runtime type match is required, so an instance of a subclass never equals
			// an instance of this class.
			if (obj == null || obj.GetType() != this.GetType())
				return false;

			return Equals((ResetPasswordOperationParametersElement)obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ Parameters.GetHashCode();
		}

		public override Object GetDeepCopy()
		{
			// The new instance's own parameters element is filled by CopyTo, so the copy does not
			// share that element with the source.
			ResetPasswordOperationParametersElement result = new ResetPasswordOperationParametersElement();
			this.CopyTo(result);
			return result;
		}

		public override bool IsDefault()
		{
			// A newly built element holds the defaults, so comparing against one shows whether any
			// parameter differs from them.
			return this.Equals(new ResetPasswordOperationParametersElement());
		}

		public override Object GetDefault()
		{
			return new ResetPasswordOperationParametersElement();
		}

		public override void CopyTo(Object destination)
		{
			// The cast throws InvalidCastException for any other type; values go onto the
			// destination's existing parameters element rather than replacing it.
			ResetPasswordOperationParametersElement dst = (ResetPasswordOperationParametersElement)destination;
			this.Parameters.CopyTo(dst.Parameters);
		}

		[ConfigurationProperty(parametersElementName)]
		public ResetPasswordParametersElement Parameters
		{
			get { return this[parametersElementName] as ResetPasswordParametersElement; }
			set { this[parametersElementName] = value; }
		}
	}
}

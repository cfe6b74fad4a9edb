using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// One change of a multi-valued Exchange parameter: a value and whether it is added or removed.
	/// </summary>
	/// <typeparam name="T">The type of the values.</typeparam>
	[Serializable]
	public class MultiValuedParameterModification<T>
	{
		public MultiValuedParameterModification(ADS_PROPERTY_OPERATION_ENUM operation, T value)
		{
			this.Operation = operation;
			this.Value = value;
		}

		/// <summary>
		/// Gets or sets the operation: append or delete.
		/// </summary>
		public ADS_PROPERTY_OPERATION_ENUM Operation { get; set; }

		/// <summary>
		/// Gets the value.
		/// </summary>
		public T Value { get; }

		/// <summary>
		/// A copy with the same operation; a value that can be cloned is cloned, so the copy shares
		/// no value object with this one.
		/// </summary>
		public MultiValuedParameterModification<T> Clone()
		{
			T value = this.Value is ICloneable cloneable ? (T)cloneable.Clone() : this.Value;
			return new MultiValuedParameterModification<T>(this.Operation, value);
		}

		/// <summary>
		/// Two modifications are equal when their operations and values are.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is MultiValuedParameterModification<T> other
				&& this.Operation == other.Operation
				&& Equals(this.Value, other.Value);
		}

		public override int GetHashCode()
		{
			return ((int)this.Operation * 397) ^ (this.Value == null ? 0 : this.Value.GetHashCode());
		}
	}
}

using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// The changes of a multi-valued Exchange parameter, kept by a key that the derived collection
	/// takes from each value (compared case-insensitively).
	/// </summary>
	/// <typeparam name="T">The type of the values.</typeparam>
	[Serializable]
	public abstract class MultiValuedParameterModificationCollection<T>
		: KeyedCollection<string, MultiValuedParameterModification<T>>, ICloneable
	{
		protected MultiValuedParameterModificationCollection()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether the values replace the old ones instead of being
		/// added to or removed from them.
		/// </summary>
		public bool OverrideOldValues { get; set; }

		/// <summary>
		/// Replaces the content of the collection with the given changes.
		/// </summary>
		public void Init(MultiValuedParameterModification<T>[] modifications)
		{
			this.Clear();
			if (modifications == null)
			{
				return;
			}

			foreach (var modification in modifications)
			{
				this.Add(modification);
			}
		}

		/// <summary>
		/// Replaces the content of the collection with the given values, each one to be appended
		/// (with <see cref="OverrideOldValues"/>, the values that replace the old ones).
		/// </summary>
		public void Init(T[] values)
		{
			this.Clear();
			if (values == null)
			{
				return;
			}

			foreach (T value in values)
			{
				this.Add(new MultiValuedParameterModification<T>(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, value));
			}
		}

		/// <summary>
		/// Returns the values of the changes, in the order of the collection.
		/// </summary>
		public T[] ToItems()
		{
			var items = new T[this.Count];
			for (int i = 0; i < this.Count; i++)
			{
				items[i] = this[i].Value;
			}

			return items;
		}

		/// <summary>
		/// Creates a copy that holds copies of the values that can be cloned.
		/// </summary>
		public virtual MultiValuedParameterModificationCollection<T> Clone()
		{
			var clone = CreateEmptyCollection();
			clone.OverrideOldValues = this.OverrideOldValues;
			foreach (var modification in this)
			{
				T value = modification.Value is ICloneable cloneable ? (T)cloneable.Clone() : modification.Value;
				clone.Add(new MultiValuedParameterModification<T>(modification.Operation, value));
			}

			return clone;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Creates an empty collection of the same kind as this one.
		/// </summary>
		protected abstract MultiValuedParameterModificationCollection<T> CreateEmptyCollection();
	}
}

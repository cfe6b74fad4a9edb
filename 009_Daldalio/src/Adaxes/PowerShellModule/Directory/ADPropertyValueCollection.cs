using System;
using System.Collections;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// Represents the collection of property values. A property may have multiple values.
	/// </summary>
	public class ADPropertyValueCollection : CollectionBase
	{
		/// <summary>
		/// Gets the value with the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public object this[int index]
		{
			get
			{
				return List[index];
			}
		}

		/// <summary>
		/// Gets or sets the value. If property has only one value, this method returns it.
		/// </summary>
		/// <value>The value.</value>
		public object Value
		{
			get
			{
				if (List.Count == 0)
					return null;
				if (List.Count == 1)
					return List[0];

				// With two or more values, returns a typed array rather than the collection
				// itself.
				return Values;
			}
			set
			{
				Clear();
				if (value == null)
					return;

				ADPropertyValueCollection valueCollection = value as ADPropertyValueCollection;
				if (valueCollection != null)
				{
					AddRange(valueCollection);
					return;
				}

				if (!(value is Array))
				{
					Add(value);
					return;
				}

				// A byte array is stored as one value, not split into bytes, so binary attributes
				// stay single-valued.
				byte[] bytes = value as byte[];
				if (bytes != null)
				{
					Add(bytes);
					return;
				}

				object[] valueArray = value as object[];
				// Arrays that are neither byte[] nor object[] cast to null here, so their elements
				// are added one by one.
				if (valueArray == null)
				{
					foreach (object o in (Array)value)
						Add(o);
					return;
				}
				AddRange(valueArray);
			}
		}

		/// <summary>
		/// Gets all values as array.
		/// </summary>
		/// <value>The values.</value>
		public Array Values
		{
			get
			{
				if (List.Count == 0)
					return null;

				// The element type comes from the first value; for example a string followed by an
				// int gives a string[] into which CopyTo cannot place the int and throws.
				Array arr = Array.CreateInstance(List[0].GetType(), List.Count);
				List.CopyTo(arr, 0);
				return arr;
			}
		}

		public void Add(object value)
		{
			List.Add(value);
		}

		/// <summary>
		/// Adds the range.
		/// </summary>
		public void AddRange(object[] values)
		{
			if (values == null)
				throw new ArgumentNullException("values");
			foreach (object o in values)
				List.Add(o);
		}

		/// <summary>
		/// Adds the range.
		/// </summary>
		/// <param name="values">The values.</param>
		public void AddRange(ADPropertyValueCollection values)
		{
			if (values == null)
				throw new ArgumentNullException("values");
			// Writes straight to InnerList, so CollectionBase insert hooks do not run for these
			// values.
			InnerList.AddRange(values);
		}

		public bool Contains(object value)
		{
			return List.Contains(value);
		}

		public void CopyTo(object[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOf(object value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, object value)
		{
			List.Insert(index, value);
		}

		public void Remove(object value)
		{
			List.Remove(value);
		}
	}
}

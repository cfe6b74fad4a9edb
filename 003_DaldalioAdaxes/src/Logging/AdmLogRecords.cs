using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Collection of <see cref="AdmLogRecord"/> objects. Complies with <see cref="IAdmLogRecords"/>.
	/// </summary>
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("1608DFD2-68A1-4F57-A982-62FE23BF90A2")]
	public class AdmLogRecords : IAdmLogRecords, IEnumerable, IEnumerable<AdmLogRecord>
	{
		/// <summary>
		/// Stores records untyped; the generic enumerator casts each entry to AdmLogRecord and
		/// throws on any other IAdmLogRecord implementation added here.
		/// </summary>
		private ArrayList records;

		internal AdmLogRecords(int capacity)
		{
			records = new ArrayList(capacity);
		}

		#region IAdmLogRecords Members

		/// <summary>
		/// Number of records in the collection.
		/// </summary>
		public int Count
		{
			get { return records.Count; }
		}

		/// <summary>
		/// Adds record to the collection.
		/// </summary>
		/// <param name="record">Record to add to the collection.</param>
		public void Add(IAdmLogRecord record)
		{
			this.records.Add(record);
		}

		/// <summary>
		/// Gets the log record stored at the specified index.
		/// </summary>
		/// <param name="indx">The index of the stored object. For example, 0
		/// is the first object stored, 1 is the second, and so on.</param>
		/// <returns>Log record stored at the specified index.</returns>
		/// <exception cref="Daldalio.Adaxes.Adsi.Utils.ComExceptionBuilder">
		/// Failed to retrieve the log record stored at the specified index. Occurs when index is outside valid range of values.</exception>
		public IAdmLogRecord GetObject(int indx)
		{
			// An index outside 0..Count-1 is reported as a COM error with a fixed HRESULT rather
			// than an ArgumentOutOfRangeException.
			if (indx < 0 || indx >= records.Count)
				throw new Adsi.ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			return (IAdmLogRecord)records[indx];
		}

		#endregion

		#region IEnumerable implementation

		IEnumerator IEnumerable.GetEnumerator()
		{
			return records.GetEnumerator();
		}

		#endregion

		#region IEnumerable<T> Implementation

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An <see cref="IEnumerator{T}" /> object that can be used to iterate through the collection.</returns>
		public IEnumerator<AdmLogRecord> GetEnumerator()
		{
			foreach (AdmLogRecord record in records)
				yield return record;
		}

		#endregion
	}
}

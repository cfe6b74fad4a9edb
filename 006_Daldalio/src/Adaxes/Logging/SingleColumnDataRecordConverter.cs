using System;
using System.Data;

namespace Daldalio.Adaxes.Logging {

    /// <summary>
    /// Converts the first column of a data record to the specified type.
    /// </summary>
    internal class SingleColumnDataRecordConverter<T> : DataRecordConverter<T> {

        private readonly int columnIndex;

        /// <summary>
        /// The index defaults to zero, the first column, but any column can be chosen.
        /// </summary>
        public SingleColumnDataRecordConverter(Int32 columnIndex = 0) {
            this.columnIndex = columnIndex;
        }

        public override T Convert(IDataRecord dataRecord) {

            if (dataRecord == null)
                throw new ArgumentNullException("dataRecord");

            // Unboxing cast: it throws InvalidCastException when the column type differs from T,
            // including DBNull for a null column.
            return (T) dataRecord[columnIndex];
        }
    }

}

using System;
using System.Data;

using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Logging;

/// <summary>
/// Converter from <see cref="IDataRecord" /> to a structure.
/// </summary>
/// <typeparam name="T">Type of the target structure.</typeparam>
internal abstract class DataRecordConverter<T> : IDataRecordConverter<T>
{
    #region IDataRecordConverter<T> interface implementation

    /// <summary>
    /// Convert data record to a structure.
    /// </summary>
    /// <param name="dataRecord">Data record.</param>
    /// <returns>Structure.</returns>
    public abstract T Convert(IDataRecord dataRecord);

    #endregion

    #region Helper functions for reading members values of underlying structure 

    /// <summary>
    /// Wrapper around <see cref="IDataRecord.GetDateTime"/> that
    /// handles null database values and returns UTC times.
    /// </summary>
    /// <param name="dataRecord">Data record.</param>
    /// <param name="field">Index of the column to read.</param>
    /// <returns>Date and time read from data record.</returns>
    protected static DateTime GetDateTimeFromDataRecord(IDataRecord dataRecord, int field)
    {
        // A null column becomes DateTime.MinValue instead of throwing, so callers must treat
        // MinValue as "no time". The stored value is tagged as UTC without being converted,
        // because the database is expected to hold UTC times.
        if (dataRecord.IsDBNull(field))
        {
            return DateTime.MinValue;
        }

        return DateTime.SpecifyKind(dataRecord.GetDateTime(field), DateTimeKind.Utc);
    }

    /// <summary>
    /// Wrapper around <see cref="IDataRecord.GetString"/> that handles null database values.
    /// </summary>
    /// <param name="dataRecord">Data record.</param>
    /// <param name="field">Index of the column to read.</param>
    /// <returns>Null if <paramref name="field"/> contains <see cref="System.DBNull" />,
    /// otherwise - string value.</returns>
    protected static string GetStringFromDataRecord(IDataRecord dataRecord, int field)
    {
        if (dataRecord.IsDBNull(field))
        {
            return null;
        }

        return dataRecord.GetString(field);
    }

    /// <summary>
    /// Wrapper around <see cref="IDataRecord.GetGuid"/> that handles null database values.
    /// </summary>
    /// <param name="dataRecord">Data record.</param>
    /// <param name="field">Index of the column to read.</param>
    /// <returns><see cref="Guid" />.<see cref="Guid.Empty">Empty</see> if
    /// <paramref name="field"/> contains <see cref="System.DBNull" />,
    /// otherwise - GUID value.</returns>
    protected static Guid GetGuidFromDataRecord(IDataRecord dataRecord, int field)
    {
        if (dataRecord.IsDBNull(field))
        {
            return Guid.Empty;
        }

        return dataRecord.GetGuid(field);
    }

    /// <summary>
    /// Reads binary data from data record.
    /// </summary>
    /// <param name="dataRecord">Data record.</param>
    /// <param name="field">Index of the column to read.</param>
    /// <param name="size">Size to read.</param>
    /// <returns>Null if <paramref name="field"/> contains <see cref="System.DBNull" />,
    /// otherwise - a byte array.</returns>
    protected static byte[] GetBytesFromDataRecord(IDataRecord dataRecord, int field, int size)
    {
        // Unlike the other helpers, this one checks the record for null explicitly.
        if (dataRecord == null)
            throw new ArgumentNullException(nameof(dataRecord));

        byte[] result;

        if (!dataRecord.IsDBNull(field))
        {
            // Always allocates size bytes. If the column holds fewer, the tail stays zero, because
            // the returned byte count is ignored.
            result = new byte[size];
            dataRecord.GetBytes(field, 0, result, 0, size);
        }
        else
        {
            result = null;
        }

        return result;
    }

    #endregion
}

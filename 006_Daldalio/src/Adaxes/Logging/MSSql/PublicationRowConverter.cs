/*
 * Maps a record's pubid, publisher and publisher_db columns to a PublicationRow. A DBNull or
 * wrongly typed column makes the direct casts throw InvalidCastException.
 */
using System;
using System.Data;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class PublicationRowConverter : DataRecordConverter<PublicationRow>
{
    public override PublicationRow Convert(IDataRecord dataRecord)
    {
        if (dataRecord == null)
            throw new ArgumentNullException("dataRecord");

        return new PublicationRow((Guid)dataRecord["pubid"],
                                  (string)dataRecord["publisher"],
                                  (string)dataRecord["publisher_db"]);
    }
}

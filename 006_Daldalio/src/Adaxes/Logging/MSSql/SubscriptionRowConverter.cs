/*
 * Maps a record's subscriber_server, db_name and pubid columns to a SubscriptionRow. A DBNull or
 * wrongly typed column makes the direct casts throw InvalidCastException.
 */
using System;
using System.Data;

namespace Daldalio.Adaxes.Logging.MSSql;

internal sealed class SubscriptionRowConverter : DataRecordConverter<SubscriptionRow>
{
    public override SubscriptionRow Convert(IDataRecord dataRecord)
    {
        if (dataRecord == null)
            throw new ArgumentNullException("dataRecord");

        return new SubscriptionRow((string)dataRecord["subscriber_server"],
                                   (string)dataRecord["db_name"],
                                   (Guid)dataRecord["pubid"]);
    }
}

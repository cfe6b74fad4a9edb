/*
 * Holds one subscription record: the subscriber server name, the database name and a publication
 * id. The parameterless constructor leaves both names null and the id at the default Guid;
 * SubscriptionRowConverter fills all three from a data record.
 */
using System;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class SubscriptionRow
{
    private string? subscriberServer;
    private string? dbName;
    private Guid pubId;

    public SubscriptionRow()
    {
    }

    public SubscriptionRow(string subscriberServer, string dbName, Guid pubId)
    {
        this.subscriberServer = subscriberServer;
        this.dbName = dbName;
        this.pubId = pubId;
    }

    public string? SubscriberServer
    {
        get { return subscriberServer; }
        set { subscriberServer = value; }
    }

    public string? DBName
    {
        get { return dbName; }
        set { dbName = value; }
    }

    public Guid PubId
    {
        get { return pubId; }
        set { pubId = value; }
    }
}

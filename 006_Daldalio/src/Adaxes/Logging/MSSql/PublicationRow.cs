/*
 * Holds one publication record: its id plus the publisher server and database names. The
 * parameterless constructor leaves both names null and the id at the default Guid;
 * PublicationRowConverter fills all three from a data record.
 */
using System;

namespace Daldalio.Adaxes.Logging.MSSql;

internal sealed class PublicationRow
{
    private Guid pubId;
    private string? publisher;
    /// <summary>
    /// Named after the publisher_db column that PublicationRowConverter reads.
    /// </summary>
    private string? publisher_db;

    public PublicationRow()
    {
    }

    public PublicationRow(Guid pubId, string publisher, string publisherDb)
    {
        this.pubId = pubId;
        this.publisher = publisher;
        publisher_db = publisherDb;
    }

    public Guid PubId
    {
        get { return pubId; }
        set { pubId = value; }
    }

    public string? Publisher
    {
        get { return publisher; }
        set { publisher = value; }
    }

    public string? PublisherDB
    {
        get { return publisher_db; }
        set { publisher_db = value; }
    }
}

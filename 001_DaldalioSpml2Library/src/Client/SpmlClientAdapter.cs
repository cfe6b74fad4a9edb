/*
 * Lets a client adjust requests before they are sent and inspect responses after they are parsed,
 * and gives subclasses shared SPML XML serialization helpers.
 */
using System;
using System.Xml;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Client
{
    public abstract class SpmlClientAdapter
    {
        private static readonly SimpleSpmlMarshaller marshaller = new SimpleSpmlMarshaller();

        public virtual void PrepareRequest(Request request, SpmlClient spmlClient)
        {
        }

        public virtual void ReceiveResponse(Response response, SpmlClient spmlClient)
        {
        }

        protected static void SerializeSpmlRequest(Request request, XmlWriter writer)
        {
            marshaller.SerializeObject(request, writer);
        }

        protected static Response DeserializeSpmlResponse(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Skips any declaration, comments or whitespace so the marshaller starts at the root
            // element. A root that is not a response fails the cast.
            reader.MoveToContent();

            return (Response)marshaller.DeserializeObject(reader);
        }
    }
}

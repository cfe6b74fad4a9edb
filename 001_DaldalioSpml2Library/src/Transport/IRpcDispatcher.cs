/*
 * Contract that reads a request stream, writes the reply stream, and names its content type.
 */
namespace Daldalio.Spml2Library.Transport
{
    using System.IO;

    public interface IRpcDispatcher
    {
        void DispatchRequest(Stream input, Stream output);

        string ContentType { get; }
    }
}

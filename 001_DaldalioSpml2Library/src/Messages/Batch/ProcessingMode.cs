using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Batch
{
    /// <summary>
    /// The set of possible execution modes for an SPML batchRequest.
    /// </summary>
    public enum ProcessingMode
    {
        /// <summary>
        /// Specifies that the service processes the requests defined by 
        /// the child elements of the SPML batchRequest in order.
        /// </summary>
        [XmlEnum(Name = "sequential")]
        Sequential,
        /// <summary>
        /// Specifies that the service processes the requests defined by 
        /// the child elements of the SPML batchRequest in no particular order.
        /// The service may process the requests defined by the child elements
        /// of the batchRequest in parallel.
        /// </summary>
        [XmlEnum(Name = "parallel")]
        Parallel
    }
}

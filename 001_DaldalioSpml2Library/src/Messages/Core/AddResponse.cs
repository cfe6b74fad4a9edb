namespace Daldalio.Spml2Library.Messages.Core
{
    using System;

    using System.Xml.Serialization;
    
    /// <summary>
    /// Represents an addResponse element of the Core schema.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlSchema.Core)]
    public class AddResponse : ResponseWithPso
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "addResponse";

        /// <summary>
        /// Initializes a new instance of the <see cref="AddResponse"/> class.
        /// </summary>
        public AddResponse() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AddResponse"/> class
        /// with no request ID and the specified <see cref="Pso"/> value.
        /// </summary>
        /// <param name="pso">The <see cref="Pso"/>.</param>
        public AddResponse(Pso pso) : this (pso, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddResponse"/> class
        /// with the specified request ID and <see cref="Pso"/> value.
        /// </summary>
        /// <param name="pso">The <see cref="Pso"/>.</param>
        /// <param name="requestId">The request ID.</param>
        public AddResponse(Pso pso, string requestId)
            : base(pso, requestId) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AddResponse"/> class
        /// with the specified <see cref="ErrorCode"/> value, error message,
        /// and request ID.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="requestId">The request ID.</param>
        public AddResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId) {}

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return base.Equals(obj) && obj is AddResponse;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ 354568697;
        }
    }
}

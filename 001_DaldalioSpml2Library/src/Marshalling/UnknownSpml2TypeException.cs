using System;
using System.IO;
using System.Runtime.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>Thrown when type is unresolved in <see cref="ObjectFactory.Create(System.Xml.XmlReader)"/> method.</summary>
    [Serializable]
	public class UnknownSpml2TypeException : Spml2Exception
    {
        /// <summary>Initializes a new instance of the <see cref="UnknownSpml2TypeException"/> class.</summary>
        public UnknownSpml2TypeException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UnknownSpml2TypeException"/> class.</summary>
        /// <param name="message">The message.</param>
        public UnknownSpml2TypeException(string message) : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UnknownSpml2TypeException"/> class.</summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public UnknownSpml2TypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UnknownSpml2TypeException"/> class.</summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected UnknownSpml2TypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
		}
	}
}

using System;
using System.Xml;
using Daldalio.Spml2Library.Provider;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>Responsible for serializing <see cref="Response"/> and deserializing <see cref="Request"/> elements.</summary>
    public class SimpleSpmlMarshaller : SpmlMarshaller
    {
        /// <summary>Method responsible for deserializing objects from SPML to <see cref="Request"/> object.</summary>
        /// <param name="input">Input source.</param>
        /// <returns>Deserialized instance of <see cref="Request"/> object.</returns>
        public override object DeserializeObject(XmlReader input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Goes through the shared factory, so resolvers and registrars added to it also apply
            // here.
            return ObjectFactory.Instance.Create(input);
        }

        /// <summary>Method responsible for serializing objects from <see cref="Response"/> object.</summary>
        /// <param name="value">Instance of <see cref="Response"/> object.</param>
        /// <param name="output">Output source.</param>
        public override void SerializeObject(object value, XmlWriter output)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }

            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            // Any object can be passed here, not only a Response.
            XmlSerializationHelper.SerializeObject(value, output);
        }
    }
}

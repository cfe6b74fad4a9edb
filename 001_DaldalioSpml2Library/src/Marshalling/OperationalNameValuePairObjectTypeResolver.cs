using System;
using Daldalio.Spml2Library.Messages;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>Class designed to find the <see cref="OperationalNameValuePair"/> type only by the type of attribute and its element name.</summary>
	public class OperationalNameValuePairObjectTypeResolver: ObjectTypeResolver
	{
        /// <summary>Element name for operational name value pair.</summary>
        public const string OperationalNameValuePairElementName = "operationalNameValuePair";

        /// <summary>Namespace uri for operational name value pair.</summary>
        public const string OperationalNameValuePairNamespace = "urn:org:openspml:v2:util:xml";

        /// <summary>Gets the type by its element name and namespace uri taken from StartElement).</summary>
        /// <param name="name">Element name.</param>
        /// <param name="namespaceUri">Namespace's Uri.</param>
        /// <returns>Message's instance.</returns>
		public override Type Resolve( string name, string namespaceUri )
		{
		    // Both name and namespace must match exactly, with case; anything else returns null so
		    // the next resolver runs.
		    if (StringComparer.Ordinal.Equals(name, OperationalNameValuePairElementName)
                && StringComparer.Ordinal.Equals(namespaceUri, OperationalNameValuePairNamespace)) {
		        return typeof (OperationalNameValuePair);
		    }

		    // Null, not an exception, tells ObjectFactory to try the next resolver.
		    return null;
		}
	}
}

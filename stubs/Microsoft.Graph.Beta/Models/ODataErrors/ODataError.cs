// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the error a Microsoft Graph request fails with ({"error": {...}}); the request adapter
// deserializes it from any 4xx/5xx answer and throws it, with the status code set.
using System;
using System.Collections.Generic;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Models.ODataErrors
{
    public class ODataError : ApiException, IAdditionalDataHolder, IParsable
    {
        public IDictionary<string, object> AdditionalData { get; set; }

        public MainError Error { get; set; }

        public override string Message => Error?.Message ?? string.Empty;

        public ODataError()
        {
            AdditionalData = new Dictionary<string, object>();
        }

        public static ODataError CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new ODataError();
        }

        // The error mapping every request of the client sends with: any 4xx or 5xx answer is read as an ODataError.
        internal static Dictionary<string, ParsableFactory<IParsable>> ErrorMapping()
        {
            return new Dictionary<string, ParsableFactory<IParsable>>
            {
                { "4XX", CreateFromDiscriminatorValue },
                { "5XX", CreateFromDiscriminatorValue },
            };
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "error", n => { Error = n.GetObjectValue<MainError>(MainError.CreateFromDiscriminatorValue); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteObjectValue<MainError>("error", Error);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}

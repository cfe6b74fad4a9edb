// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: one entry of the details of a Microsoft Graph error; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models.ODataErrors
{
    public class ErrorDetails : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string Code
        {
            get { return BackingStore.Get<string>("code"); }
            set { BackingStore.Set("code", value); }
        }

        public string Message
        {
            get { return BackingStore.Get<string>("message"); }
            set { BackingStore.Set("message", value); }
        }

        public ErrorDetails()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
        }

        public static ErrorDetails CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new ErrorDetails();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "code", n => { Code = n.GetStringValue(); } },
                { "message", n => { Message = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("code", Code);
            writer.WriteStringValue("message", Message);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}

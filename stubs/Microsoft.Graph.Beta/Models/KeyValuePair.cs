// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.keyValuePair; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class KeyValuePair : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string OdataType
        {
            get { return BackingStore.Get<string>("@odata.type"); }
            set { BackingStore.Set("@odata.type", value); }
        }

        public string Name
        {
            get { return BackingStore.Get<string>("name"); }
            set { BackingStore.Set("name", value); }
        }

        public string Value
        {
            get { return BackingStore.Get<string>("value"); }
            set { BackingStore.Set("value", value); }
        }

        public KeyValuePair()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.keyValuePair";
        }

        public static KeyValuePair CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new KeyValuePair();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
                { "name", n => { Name = n.GetStringValue(); } },
                { "value", n => { Value = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteStringValue("name", Name);
            writer.WriteStringValue("value", Value);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}

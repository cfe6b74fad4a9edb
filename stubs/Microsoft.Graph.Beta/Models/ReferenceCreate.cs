// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the body of a $ref POST (a link to add); IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class ReferenceCreate : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string OdataId
        {
            get { return BackingStore.Get<string>("@odata.id"); }
            set { BackingStore.Set("@odata.id", value); }
        }

        public ReferenceCreate()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
        }

        public static ReferenceCreate CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new ReferenceCreate();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.id", n => { OdataId = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.id", OdataId);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}

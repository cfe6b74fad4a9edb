// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the common part of a Microsoft Graph delta function page; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class BaseDeltaFunctionResponse : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string OdataNextLink
        {
            get { return BackingStore.Get<string>("@odata.nextLink"); }
            set { BackingStore.Set("@odata.nextLink", value); }
        }

        public string OdataDeltaLink
        {
            get { return BackingStore.Get<string>("@odata.deltaLink"); }
            set { BackingStore.Set("@odata.deltaLink", value); }
        }

        public BaseDeltaFunctionResponse()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
        }

        public static BaseDeltaFunctionResponse CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new BaseDeltaFunctionResponse();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.nextLink", n => { OdataNextLink = n.GetStringValue(); } },
                { "@odata.deltaLink", n => { OdataDeltaLink = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.nextLink", OdataNextLink);
            writer.WriteStringValue("@odata.deltaLink", OdataDeltaLink);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}

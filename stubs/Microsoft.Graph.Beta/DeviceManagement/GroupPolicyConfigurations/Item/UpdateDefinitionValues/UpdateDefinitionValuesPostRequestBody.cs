// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the body of the updateDefinitionValues action; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues
{
    public class UpdateDefinitionValuesPostRequestBody : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue> Added
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue>>("added"); }
            set { BackingStore.Set("added", value); }
        }

        public List<string> DeletedIds
        {
            get { return BackingStore.Get<List<string>>("deletedIds"); }
            set { BackingStore.Set("deletedIds", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue> Updated
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue>>("updated"); }
            set { BackingStore.Set("updated", value); }
        }

        public UpdateDefinitionValuesPostRequestBody()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
        }

        public static UpdateDefinitionValuesPostRequestBody CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new UpdateDefinitionValuesPostRequestBody();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "added", n => { Added = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue>(global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue.CreateFromDiscriminatorValue)?.ToList(); } },
                { "deletedIds", n => { DeletedIds = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "updated", n => { Updated = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue>(global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue.CreateFromDiscriminatorValue)?.ToList(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue>("added", Added);
            writer.WriteCollectionOfPrimitiveValues<string>("deletedIds", DeletedIds);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue>("updated", Updated);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}

// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyPresentationValueList; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyPresentationValueList : global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue, IParsable
    {
        public List<global::Microsoft.Graph.Beta.Models.KeyValuePair> Values
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.KeyValuePair>>("values"); }
            set { BackingStore.Set("values", value); }
        }

        public GroupPolicyPresentationValueList() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyPresentationValueList";
        }

        public static new GroupPolicyPresentationValueList CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyPresentationValueList();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "values", n => { Values = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.KeyValuePair>(global::Microsoft.Graph.Beta.Models.KeyValuePair.CreateFromDiscriminatorValue)?.ToList(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.KeyValuePair>("values", Values);
        }
    }
}

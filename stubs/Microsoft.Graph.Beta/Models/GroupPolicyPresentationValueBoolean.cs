// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyPresentationValueBoolean; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyPresentationValueBoolean : global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue, IParsable
    {
        public bool? Value
        {
            get { return BackingStore.Get<bool?>("value"); }
            set { BackingStore.Set("value", value); }
        }

        public GroupPolicyPresentationValueBoolean() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyPresentationValueBoolean";
        }

        public static new GroupPolicyPresentationValueBoolean CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyPresentationValueBoolean();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "value", n => { Value = n.GetBoolValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteBoolValue("value", Value);
        }
    }
}

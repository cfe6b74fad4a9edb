// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyPresentationValueDecimal; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyPresentationValueDecimal : global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue, IParsable
    {
        public long? Value
        {
            get { return BackingStore.Get<long?>("value"); }
            set { BackingStore.Set("value", value); }
        }

        public GroupPolicyPresentationValueDecimal() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyPresentationValueDecimal";
        }

        public static new GroupPolicyPresentationValueDecimal CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyPresentationValueDecimal();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "value", n => { Value = n.GetLongValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteLongValue("value", Value);
        }
    }
}

// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyPresentationValueMultiText; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyPresentationValueMultiText : global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue, IParsable
    {
        public List<string> Values
        {
            get { return BackingStore.Get<List<string>>("values"); }
            set { BackingStore.Set("values", value); }
        }

        public GroupPolicyPresentationValueMultiText() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyPresentationValueMultiText";
        }

        public static new GroupPolicyPresentationValueMultiText CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyPresentationValueMultiText();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "values", n => { Values = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteCollectionOfPrimitiveValues<string>("values", Values);
        }
    }
}

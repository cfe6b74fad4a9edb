// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyPresentationValue; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyPresentationValue : global::Microsoft.Graph.Beta.Models.Entity, IParsable
    {
        public global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation Presentation
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation>("presentation"); }
            set { BackingStore.Set("presentation", value); }
        }

        public GroupPolicyPresentationValue() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyPresentationValue";
        }

        public static new GroupPolicyPresentationValue CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            var mappingValue = parseNode.GetChildNode("@odata.type")?.GetStringValue();
            return mappingValue switch
            {
                "#microsoft.graph.groupPolicyPresentationValueBoolean" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueBoolean(),
                "#microsoft.graph.groupPolicyPresentationValueDecimal" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueDecimal(),
                "#microsoft.graph.groupPolicyPresentationValueList" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueList(),
                "#microsoft.graph.groupPolicyPresentationValueMultiText" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueMultiText(),
                "#microsoft.graph.groupPolicyPresentationValueText" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueText(),
                _ => new GroupPolicyPresentationValue(),
            };
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "presentation", n => { Presentation = n.GetObjectValue<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation>(global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation.CreateFromDiscriminatorValue); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteObjectValue<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation>("presentation", Presentation);
        }
    }
}

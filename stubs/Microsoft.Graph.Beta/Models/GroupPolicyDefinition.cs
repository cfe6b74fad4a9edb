// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyDefinition; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyDefinition : global::Microsoft.Graph.Beta.Models.Entity, IParsable
    {
        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation> Presentations
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation>>("presentations"); }
            set { BackingStore.Set("presentations", value); }
        }

        public GroupPolicyDefinition() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyDefinition";
        }

        public static new GroupPolicyDefinition CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyDefinition();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
                { "presentations", n => { Presentations = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation>(global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation.CreateFromDiscriminatorValue)?.ToList(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteStringValue("displayName", DisplayName);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation>("presentations", Presentations);
        }
    }
}

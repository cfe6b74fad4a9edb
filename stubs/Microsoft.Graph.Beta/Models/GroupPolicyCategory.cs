// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyCategory; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyCategory : global::Microsoft.Graph.Beta.Models.Entity, IParsable
    {
        public List<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition> Definitions
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition>>("definitions"); }
            set { BackingStore.Set("definitions", value); }
        }

        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public GroupPolicyCategory() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyCategory";
        }

        public static new GroupPolicyCategory CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyCategory();
        }

        /// <summary>
        /// The public GroupPolicyCategory reads more fields than definitions and displayName. With
        /// this stub, Kiota's JSON parse node puts every other incoming field in AdditionalData
        /// rather than in a typed property.
        /// </summary>
        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "definitions", n => { Definitions = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition>(global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition.CreateFromDiscriminatorValue)?.ToList(); } },
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition>("definitions", Definitions);
            writer.WriteStringValue("displayName", DisplayName);
        }
    }
}

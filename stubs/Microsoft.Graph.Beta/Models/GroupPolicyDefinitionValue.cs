// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.groupPolicyDefinitionValue; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class GroupPolicyDefinitionValue : global::Microsoft.Graph.Beta.Models.Entity, IParsable
    {
        public global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationType? ConfigurationType
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationType?>("configurationType"); }
            set { BackingStore.Set("configurationType", value); }
        }

        public global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition Definition
        {
            get { return BackingStore.Get<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition>("definition"); }
            set { BackingStore.Set("definition", value); }
        }

        public bool? Enabled
        {
            get { return BackingStore.Get<bool?>("enabled"); }
            set { BackingStore.Set("enabled", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue> PresentationValues
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue>>("presentationValues"); }
            set { BackingStore.Set("presentationValues", value); }
        }

        public GroupPolicyDefinitionValue() : base()
        {
            OdataType = "#microsoft.graph.groupPolicyDefinitionValue";
        }

        public static new GroupPolicyDefinitionValue CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new GroupPolicyDefinitionValue();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "configurationType", n => { ConfigurationType = n.GetEnumValue<global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationType>(); } },
                { "definition", n => { Definition = n.GetObjectValue<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition>(global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition.CreateFromDiscriminatorValue); } },
                { "enabled", n => { Enabled = n.GetBoolValue(); } },
                { "presentationValues", n => { PresentationValues = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue>(global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue.CreateFromDiscriminatorValue)?.ToList(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteEnumValue<global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationType>("configurationType", ConfigurationType);
            writer.WriteObjectValue<global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition>("definition", Definition);
            writer.WriteBoolValue("enabled", Enabled);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue>("presentationValues", PresentationValues);
        }
    }
}

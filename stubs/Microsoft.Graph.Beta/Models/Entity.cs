// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.entity; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class Entity : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string Id
        {
            get { return BackingStore.Get<string>("id"); }
            set { BackingStore.Set("id", value); }
        }

        public string OdataType
        {
            get { return BackingStore.Get<string>("@odata.type"); }
            set { BackingStore.Set("@odata.type", value); }
        }

        public Entity()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.entity";
        }

        public static Entity CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            var mappingValue = parseNode.GetChildNode("@odata.type")?.GetStringValue();
            // Any @odata.type not listed here, such as #microsoft.graph.device, gives a plain
            // Entity in this stub, while Microsoft.Graph.Beta maps it to its own model class.
            return mappingValue switch
            {
                "#microsoft.graph.directoryObject" => new global::Microsoft.Graph.Beta.Models.DirectoryObject(),
                "#microsoft.graph.user" => new global::Microsoft.Graph.Beta.Models.User(),
                "#microsoft.graph.group" => new global::Microsoft.Graph.Beta.Models.Group(),
                "#microsoft.graph.servicePrincipal" => new global::Microsoft.Graph.Beta.Models.ServicePrincipal(),
                "#microsoft.graph.application" => new global::Microsoft.Graph.Beta.Models.Application(),
                "#microsoft.graph.organization" => new global::Microsoft.Graph.Beta.Models.Organization(),
                "#microsoft.graph.appRoleAssignment" => new global::Microsoft.Graph.Beta.Models.AppRoleAssignment(),
                "#microsoft.graph.subscribedSku" => new global::Microsoft.Graph.Beta.Models.SubscribedSku(),
                "#microsoft.graph.licenseDetails" => new global::Microsoft.Graph.Beta.Models.LicenseDetails(),
                "#microsoft.graph.profilePhoto" => new global::Microsoft.Graph.Beta.Models.ProfilePhoto(),
                "#microsoft.graph.authenticationMethod" => new global::Microsoft.Graph.Beta.Models.AuthenticationMethod(),
                "#microsoft.graph.phoneAuthenticationMethod" => new global::Microsoft.Graph.Beta.Models.PhoneAuthenticationMethod(),
                "#microsoft.graph.microsoftAuthenticatorAuthenticationMethod" => new global::Microsoft.Graph.Beta.Models.MicrosoftAuthenticatorAuthenticationMethod(),
                "#microsoft.graph.softwareOathAuthenticationMethod" => new global::Microsoft.Graph.Beta.Models.SoftwareOathAuthenticationMethod(),
                "#microsoft.graph.fido2AuthenticationMethod" => new global::Microsoft.Graph.Beta.Models.Fido2AuthenticationMethod(),
                "#microsoft.graph.deviceConfiguration" => new global::Microsoft.Graph.Beta.Models.DeviceConfiguration(),
                "#microsoft.graph.macOSCustomAppConfiguration" => new global::Microsoft.Graph.Beta.Models.MacOSCustomAppConfiguration(),
                "#microsoft.graph.groupPolicyCategory" => new global::Microsoft.Graph.Beta.Models.GroupPolicyCategory(),
                "#microsoft.graph.groupPolicyConfiguration" => new global::Microsoft.Graph.Beta.Models.GroupPolicyConfiguration(),
                "#microsoft.graph.groupPolicyDefinition" => new global::Microsoft.Graph.Beta.Models.GroupPolicyDefinition(),
                "#microsoft.graph.groupPolicyDefinitionValue" => new global::Microsoft.Graph.Beta.Models.GroupPolicyDefinitionValue(),
                "#microsoft.graph.groupPolicyPresentation" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentation(),
                "#microsoft.graph.groupPolicyPresentationValue" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValue(),
                "#microsoft.graph.groupPolicyPresentationValueBoolean" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueBoolean(),
                "#microsoft.graph.groupPolicyPresentationValueDecimal" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueDecimal(),
                "#microsoft.graph.groupPolicyPresentationValueList" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueList(),
                "#microsoft.graph.groupPolicyPresentationValueMultiText" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueMultiText(),
                "#microsoft.graph.groupPolicyPresentationValueText" => new global::Microsoft.Graph.Beta.Models.GroupPolicyPresentationValueText(),
                "#microsoft.graph.directoryRole" => new global::Microsoft.Graph.Beta.Models.DirectoryRole(),
                _ => new Entity(),
            };
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "id", n => { Id = n.GetStringValue(); } },
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("id", Id);
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
